/*
 * Choices for how collected JSON output is grouped.
 */
#pragma warning disable CS8632

namespace GartaTro.Collector.Nutanix.Models
{
    public enum JsonFormat
    {
        AllInOne,
        ByResource,
        ByEndpoint
    }
}
