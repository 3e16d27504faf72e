/*
 * Creates an asset adaptor asynchronously from a typed configuration, taking a progress reporter
 * and a cancellation token.
 */
using Collector.Common.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Collector.Next.Interfaces
{
	public interface IAssetAdapterFactory
	{
		Task<IAssetAdaptor> MakeAsync<T>(T config, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);
	}
}
