/*
 * Registry of asset types: types are registered, listed or looked up by name, and connections are
 * opened either by type name with a JSON configuration and numeric progress, or from a typed
 * configuration with detailed progress.
 */
using Collector.Common.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Collector.Next.Interfaces
{
	public interface IAssetTypeProvider
	{
		void Register(IAssetType assetType);

		IEnumerable<IAssetTypeInformation> AssetTypes { get; }
		IAssetTypeInformation GetAssetType(string name);
		Task<IAssetAdaptor> MakeAssetConnection(string assetTypeName, JObject config, IProgress<Double> progress, CancellationToken cancellationToken);
		Task<IAssetAdaptor> MakeAssetConnectionAsync<TConfig>(TConfig config, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);
	}
}
