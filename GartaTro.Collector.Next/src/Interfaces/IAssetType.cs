/*
 * Written for this build from its callers (session registry, AssetTypeBase): a registered asset
 * type, i.e. its description plus the factory that makes its adaptors.
 */
namespace GartaTro.Collector.Next.Interfaces
{
    public interface IAssetType : IAssetTypeInformation, IAssetAdapterFactory
    {
    }
}
