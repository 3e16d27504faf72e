/*
 * A consumer marked AdaptorFlag.Hidden that stores and forwards entries like any
 * ManifestConsumerBase but commits nothing. VoidConfig is an empty class that the attribute's
 * schema JSON names as the ConfigType.
 */
using System;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.ManifestConsumer
{
    public class VoidConfig
	{
        public VoidConfig() { }
	}

    [AdaptorConfig("VOID", "GartaTro.Consumer.Void", "GartaTro Consumer implementation for Void", AdaptorFlag.Hidden, null, "{'ConfigType':'GartaTro.Collector.Next.ManifestConsumer.VoidConfig, GartaTro.Collector.Next, Version=1.0.0.0'}")]
    public class Void : ManifestConsumerBase
    {
        /// <summary>
        /// The config is never read and null goes to the base, so Config is an empty JObject.
        /// </summary>
        public Void(IManifestConsumerTypeInformation consumerType, VoidConfig config) : base(consumerType, null)
        {
            Trace.Info("Void consumer instantiated");
        }

        /// <summary>
        /// Overriding the untyped CommitAsync skips the base's schema check and the legacy Commit.
        /// It only reports 100 percent and completes, so progress must not be null.
        /// </summary>
        public override Task CommitAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, PauseToken pauseToken)
        {
            Trace.Info("Void consumer Commit (NOP)");
            progress.Report((ProgressDetails)100d);
            return Task.FromResult(true);
        }
    }
}
