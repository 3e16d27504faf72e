/*
 * Lists the sortable discovery columns, with None as the zero default.
 */
namespace SeltaRio.Utility.Enums.RapidDiscovery
{
    public enum SortColumn
    {
        None,
        HostName,
        IpAddress,
        Os,
        Status
    }
}
