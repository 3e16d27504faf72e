/*
 * Contract for creating an asset adaptor asynchronously from a configuration of any type, given a
 * progress sink and a cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IAssetAdapterFactory
    {
        Task<IAssetAdaptor> MakeAsync<T>(
            T config,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken);
    }
}
