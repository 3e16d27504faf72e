/*
 * Names two provider kinds; V2 has the value 0 and V4 the value 1.
 */
namespace GartaTro.Collector.Nutanix.Models
{
    public enum ProviderType
    {
        V2,
        V4,
        // Other names callers give the same two kinds: the legacy v1/v2 Prism API, and Prism Central's v4 API.
        V1 = V2,
        PrismCentral = V4
    }
}
