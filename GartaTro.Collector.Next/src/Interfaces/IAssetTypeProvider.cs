/*
 * Keeps a registry of asset types and opens connections through them. Register adds a type, and
 * AssetTypes and GetAssetType look types up. The two Make methods both return an IAssetAdaptor.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IAssetTypeProvider
    {
        void Register(IAssetType assetType);
        IEnumerable<IAssetTypeInformation> AssetTypes { get; }
        IAssetTypeInformation GetAssetType(string name);
        /// <summary>
        /// Selects the type by name, takes a JSON config, and reports progress as a double.
        /// </summary>
        Task<IAssetAdaptor> MakeAssetConnection(string assetTypeName, JObject config, System.IProgress<double> progress, CancellationToken cancellationToken);
        /// <summary>
        /// Takes a typed config instead of a type name, and reports progress as IProgressDetails.
        /// </summary>
        Task<IAssetAdaptor> MakeAssetConnectionAsync<TConfig>(TConfig config, System.IProgress<GartaTro.Collector.Common.Interfaces.IProgressDetails> progress, CancellationToken cancellationToken);
    }
}
