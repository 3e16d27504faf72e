/*
 * Describes the dossier-saving consumer type and builds consumers for it. The constructor gives
 * the base class the id, name, description and a schema that names the config and commit-options
 * types. MakeAsync checks the config, creates a SaveToDossierConsumer and awaits its
 * initialization before returning it.
 */
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.ManifestConsumer;
using GartaTro.Collector.Next.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Consumer.SaveToDossier.Config;
using GartaTro.Consumer.SaveToDossier.Resources;

namespace GartaTro.Consumer.SaveToDossier
{
    public class SaveToDossier : ManifestConsumerTypeBase
    {
        const string ConsumerId = "GartaTro.Consumer.SaveToDossier";
        const string ConsumerName = "SaveToDossier";

        public SaveToDossier(ICollectorSessionInformation session) : base(session, ConsumerId, ConsumerName, "GartaTro Consumer implementation for SaveToDossier", null,
            ManifestConsumerTypeAccessibility.Enabled, new ManifestConsumerTypeSchema { ConfigType = typeof(SaveToDossierConfig), CommitOptionsType = typeof(SaveToDossierCommitOptions) })
        {
        }

        /// <summary>
        /// A config of any other type throws InvalidOperationException, with TConfig put into the
        /// localized message.
        /// </summary>
        public override async Task<IManifestConsumer> MakeAsync<TConfig>(TConfig config,
  IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // A null config is accepted and passes this check; the consumer then falls back to a
            // default config.
            if (!(config is SaveToDossierConfig) && config != null)
                throw new InvalidOperationException(String.Format(Language.SaveToDossier_MakeAsync_Invalid_configuration_object_of_type,
                    typeof(TConfig)));

            // The check above leaves only a SaveToDossierConfig or null here, so this cast always
            // gives one of those.
            var consumer = new SaveToDossierConsumer(this, config as SaveToDossierConfig);
            // Initialization completes before the consumer is handed back to the caller.
            await consumer.Initialize(progress, cancellationToken);
            return consumer;

        }
    }
}
