/*
 * Provides a hidden consumer that accepts and passes on entries like any other consumer, but whose
 * commit does no work.
 */
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Collector.Next.ManifestConsumer
{
    public class VoidConfig
    {
    }
    /// <summary>
    /// The attribute marks the type hidden and, in its JSON, names VoidConfig as its config type.
    /// </summary>
    [AdaptorConfig("VOID", "GartaTro.Consumer.Void", "GartaTro Consumer implementation for Void", AdaptorFlag.Hidden, null, @"{'ConfigType':'GartaTro.Collector.Next.ManifestConsumer.VoidConfig, GartaTro.Collector.Next, Version=1.0.0.0'}")]
    public class Void : ManifestConsumerBase
    {
        /// <summary>
        /// The config argument is ignored and the base receives null, which it turns into an empty
        /// JObject.
        /// </summary>
        public Void(IManifestConsumerTypeInformation consumerType, VoidConfig _) : base(consumerType, null)
        {
            Trace.Info("Void consumer instantiated");
        }

        public override Task CommitAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, PauseToken pauseToken)
        {
            Trace.Info("Void consumer Commit (NOP)");

            // Reports 100 and completes at once; progress must not be null here.
            progress.Report((ProgressDetails)100);

            return Task.FromResult(true);
        }
    }
}
