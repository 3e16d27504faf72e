using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Utilities;

namespace GartaTro.Cloud.Azure.Collector.Collectors
{
    /// <summary>
    /// Gathers one kind of resource of the subscription.
    /// </summary>
    public interface ICollector : IDisposable
    {
        ResourceGroup ResourceGroup { get; }

        Task<CollectorResponseBase> InvokeAsync(CancellationToken cancellationToken);
    }
}
