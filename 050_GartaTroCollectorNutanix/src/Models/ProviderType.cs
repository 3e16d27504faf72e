/*
 * Names two provider kinds; V2 has the value 0 and V4 the value 1.
 */
namespace GartaTro.Collector.Nutanix.Models
{
    public enum ProviderType
    {
        V2,
        V4
    }
}
