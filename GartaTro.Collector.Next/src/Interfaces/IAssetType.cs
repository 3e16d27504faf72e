/*
 * A registered asset type, i.e. its description plus the factory that makes its adaptors; the
 * session registry and AssetTypeBase use it.
 */
namespace GartaTro.Collector.Next.Interfaces
{
    public interface IAssetType : IAssetTypeInformation, IAssetAdapterFactory
    {
    }
}
