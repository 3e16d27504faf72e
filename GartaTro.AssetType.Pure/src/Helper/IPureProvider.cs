/*
 * Declares what a provider offers the collector: default configuration and performance command
 * sets, a trace sink, authentication, asset information lookup, and two gather methods that pass
 * results to an awaited callback taking two strings.
 */
using GartaTro.AssetType.Pure.Config;
using GartaTro.Collector.Common.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Pure.Helper
{
    public interface IPureProvider
    {
        PureCommand[] DefaultConfigCommands { get; }

        PureCommand[] DefaultPerformanceCommands { get; }

        ITrace Trace { get; }

        /// <summary>
        /// The commands argument may be omitted, in which case null is passed; the default command
        /// properties supply arrays a caller can pass instead.
        /// </summary>
        Task GatherConfig(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, Func<string, string, Task> callback, PureCommand[] commands = null);
        Task GatherPerformance(PurePerformanceOptions options, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, Func<string, string, Task> callback, PureCommand[] commands = null);
        Task Authenticate(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken);

        Task<PureInformation> GatherAssetInfo(IProgress<IProgressDetails> progress, CancellationToken cancellationToken);
    }
}
