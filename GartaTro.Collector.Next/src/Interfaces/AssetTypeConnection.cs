/*
 * Contract for a connected asset adaptor offering queries and gathers in two styles: typed generic
 * calls reporting IProgressDetails, and string-named calls taking JObject options with numeric
 * progress. Typed gathers push entries into an IManifestConsumer, while the string-named Gather
 * returns a BlockingCollection of manifest entries.
 */
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.Interfaces
{
	public interface IAssetAdaptor : IAssetAdaptorInformation, INextRuntimeObject
	{
		Task<T> QueryAsync<T>(IProgress<IProgressDetails> progress, CancellationToken cancellationToken);
		Task<T> QueryAsync<T>(Object QueryOptions, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);
		Task<JObject> Query(string queryType, JObject queryOptions, IProgress<Double> progress, CancellationToken cancellationToken);
		
		Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);
		/// <summary>
		/// Gather options must be a reference type with a parameterless constructor.
		/// </summary>
		Task GatherAsync<TGatherOptions>(TGatherOptions options, IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken) where TGatherOptions : class, new();

		Task<System.Collections.Concurrent.BlockingCollection<IManifestEntry>> Gather(string collectionType, JObject options, IProgress<Double> progress, CancellationToken cancellationToken);
	}

}
