/*
 * Registers a manifest consumer type that saves manifest entries to a zip file, and builds an
 * initialized SaveToZipConsumer from a SaveToZipConfig.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.ManifestConsumer;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Consumer.SaveToZip.Config;
using GartaTro.Consumer.SaveToZip.Resources;

namespace GartaTro.Consumer.SaveToZip.ConsumerType
{
    public class SaveToZip : ManifestConsumerTypeBase
    {
        private const string ConsumerId = "GartaTro.Consumer.SaveToZip";
        private const string ConsumerName = "SaveToZip";

        /// <summary>
        /// The schema tells the base class which config and commit-options types this consumer
        /// expects.
        /// </summary>
        public SaveToZip(ICollectorSessionInformation session) : base(session, ConsumerId, ConsumerName, "Save Manifest entries to a zip file in local Filesystem", null,
            ManifestConsumerTypeAccessibility.Enabled, new ManifestConsumerTypeSchema { ConfigType = typeof(SaveToZipConfig), CommitOptionsType = typeof(SaveToZipCommitOptions) })
        {
        }

        public override async Task<IManifestConsumer> MakeAsync<TConfig>(TConfig config, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // A null config is let through, and reaches the consumer as null; any other config
            // that isn't a SaveToZipConfig throws.
            if  ((config is SaveToZipConfig == false) && (config != null))
            {
                throw new InvalidOperationException(string.Format(Language.SaveToZip_MakeAsync_Invalid_configuration_object_of_type, typeof(TConfig)));
            }

            var consumer = new SaveToZipConsumer(this, config as SaveToZipConfig);

            // Initialization is awaited before the consumer is returned, using the caller's
            // progress and cancellation token.
            await consumer.Initialize(progress, cancellationToken);

            return consumer;
        }
    }
}
