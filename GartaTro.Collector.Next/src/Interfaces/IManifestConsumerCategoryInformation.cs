/*
 * Describes a consumer category by id and display text. Its Flags property uses
 * ManifestConsumerTypeAccessibility, not ManifestConsumerTypeCategoryFlags.
 */
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IManifestConsumerCategoryInformation : GartaTro.Collector.Common.Interfaces.INextRuntimeObject
    {
        string Id { get; }
        string DisplayName { get; }
        string DisplayDescription { get; }
        ManifestConsumerTypeAccessibility Flags { get; }
    }
}
