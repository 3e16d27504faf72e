/*
 * Describes an asset type category by id, display name, description and a flags value.
 */
namespace GartaTro.Collector.Next.Interfaces
{
    public interface IAssetTypeCategoryInformation
    {
        string Id { get; }
        string DisplayName { get; }
        string DisplayDescription { get; }
        AssetTypeCategoryFlags Flags { get; }
    }
}
