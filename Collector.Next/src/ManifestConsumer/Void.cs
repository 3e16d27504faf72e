using System;
using System.Threading;
using System.Threading.Tasks;

using Collector.Common.Helper;
using Collector.Common.Interfaces;
using Collector.Common.Progress;
using Collector.Next.Common;
using Collector.Next.Interfaces;

namespace Collector.Next.ManifestConsumer
{
    
    /// <summary>
    /// Represents the VOID configuration class used for configuring the Void instance in the ManifestConsumer.
    /// </summary>
    public class VoidConfig
    {
    }
    
    /// <summary>
    /// A manifest consumer that does nothing with the collection it is given.
    /// </summary>
    [AdaptorConfig(
       name: "VOID",
       displayName: "GartaTro.Consumer.Void",
       description: "GartaTro Consumer implementation for Void",
       flags: AdaptorFlag.Hidden,
       properties: "{'ConfigType':'Collector.Next.ManifestConsumer.VoidConfig, Collector.Next, Version=1.0.0.0'}")]
    public class Void : ManifestConsumerBase
    {
        /// <summary>
        /// A constructor that initializes the Void instance with an IManifestConsumerTypeInformation object.
        /// </summary>
        /// <param name="consumerType">The IManifestConsumerTypeInformation object to be wrapped in ManifestConsumerBase.</param>
        /// <param name="config">The VoidConfig configuration object; it is not used.</param>
        public Void(IManifestConsumerTypeInformation consumerType, VoidConfig config)
           : base(consumerType, null)
        {
           // The base is given null for its second argument, so this consumer carries no
           // configuration at all.
           Trace.Info("Void consumer instantiated");
        }
        
        /// <summary>
        /// Commits nothing and reports the work as complete.
        /// </summary>
        /// <param name="progress">An object used for reporting summarized progress information.</param>
        /// <param name="cancellationToken">A cancellation token for notifying this operation when the work in progress should be cancelled.</param>
        /// <param name="pauseToken">A pause token for pausing the work in progress.</param>
        /// <returns>A completed task.</returns>
        public override Task CommitAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, PauseToken pauseToken)
        {
           Trace.Info("Void consumer Commit (NOP)");
           // Progress is reported straight away as 100 percent, so callers see completion without
           // any work being done. This line throws if progress is null.
           progress.Report((ProgressDetails)100d);
           // The task is already complete, so awaiting it never yields, and cancellation and pause
           // tokens have no effect.
           return Task.FromResult(true);
        }
    }
}
