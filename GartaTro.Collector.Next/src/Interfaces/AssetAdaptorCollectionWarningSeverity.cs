/*
 * Severity levels for collection warnings; High is the default value, 0.
 */
namespace GartaTro.Collector.Next.Interfaces
{
    public enum AssetAdaptorCollectionWarningSeverity
    {
        High,
        Medium,
        Low
    }
}
