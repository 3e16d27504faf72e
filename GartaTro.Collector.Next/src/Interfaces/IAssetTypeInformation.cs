/*
 * Describes a registered asset type: its identity and display text, category, accessibility, the
 * schema of its config, information, gather and query classes, and the session it belongs to.
 */
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IAssetTypeInformation : GartaTro.Collector.Common.Interfaces.INextRuntimeObject
    {
        string Id { get; }
        string Name { get; }
        string Description { get; }
        IAssetTypeCategoryInformation TypeCategory { get; }
        AssetTypeAccessibility Accessibility { get; }
        IAssetTypeSchema ContractSchema { get; }
        ICollectorSessionInformation Session { get; }
    }
}
