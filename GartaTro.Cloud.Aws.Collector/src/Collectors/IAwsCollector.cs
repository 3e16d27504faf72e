/*
 * Defines the top-level collector, which returns one AwsResources result, reports ProgressAwsState
 * updates and takes a cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Aws.Collector.Model;

namespace GartaTro.Cloud.Aws.Collector.Collectors
{
	public interface IAwsCollector : IDisposable
	{
		Task<AwsResources> GetAwsResourcesAsync(IProgress<ProgressAwsState> awsCollectorProgress, CancellationToken cancellationToken);
	}
}
