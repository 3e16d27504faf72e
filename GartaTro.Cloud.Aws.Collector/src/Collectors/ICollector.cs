/*
 * Defines collectors that each belong to a ResourceGroup and produce a CollectorResponseBase while
 * reporting progress. The generic form narrows that result to one response type.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Aws.Collector.Model;
using GartaTro.Cloud.Aws.Collector.Utilities;
using GartaTro.Cloud.Aws.Collector.Utilities.Progress;

namespace GartaTro.Cloud.Aws.Collector.Collectors
{
	public interface ICollector : IDisposable
	{
		Task<CollectorResponseBase> InvokeAsync(IProgress<ProgressCollectorState> collectorProgress, CancellationToken cancellationToken);

		ResourceGroup ResourceGroup { get; }
	}

	public interface ICollector<TResponse>
		: ICollector, IDisposable
		where TResponse : CollectorResponseBase
	{
		/// <summary>
		/// Hides the base InvokeAsync with a typed version, so implementers must still supply both
		/// methods.
		/// </summary>
		new Task<TResponse> InvokeAsync(IProgress<ProgressCollectorState> collectorProgress, CancellationToken cancellationToken);
	}
}
