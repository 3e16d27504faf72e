/*
 * Lists four colour statuses for host connections; gray is the zero default.
 */
namespace SeltaRio.Utility.Inventory
{
    public enum HostConnectInfoOverallStatus
    {
        gray,
        green,
        red,
        yellow
    }
}
