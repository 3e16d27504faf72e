/*
 * Turns parsed manifest entries for targets and their consumers into typed runtime objects. Each
 * constructor looks up type information by id through the session and throws
 * InvalidOperationException if the id is unknown. It then converts the entry's JSON config into
 * the config class named by that type's contract schema, or creates a default instance when no
 * config is given.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.Orchestrator
{
    public class OrchestratorConsumer
    {
        public string ConsumerTypeId { get; set; }
        public IManifestConsumerTypeInformation ConsumerType { get; }
        public object Config { get; set; }
        public object CompletionCommitOptions { get; set; }
        public object GatherCommitOptions { get; set; }

        internal OrchestratorConsumer(IManifestConsumerProvider session, SessionCollectionConsumerConfig config)
        {
            this.ConsumerType = session.GetManifestConsumerType(config.id) ?? throw new InvalidOperationException($"Asset type Id {config.id} not found");
            this.ConsumerTypeId = config.id;
            // Without a config entry, the contract's config type needs a public parameterless
            // constructor for Activator.CreateInstance.
            this.Config = config.config != null ? config.config.ToObject(ConsumerType.ContractSchema.ConfigType) : Activator.CreateInstance(ConsumerType.ContractSchema.ConfigType);
            // When the contract declares no commit options type, both commit option properties
            // stay null.
            if (ConsumerType.ContractSchema.CommitOptionsType is null)
                return;
            this.CompletionCommitOptions = config.commitOptions != null ? config.commitOptions.ToObject(ConsumerType.ContractSchema.CommitOptionsType) : Activator.CreateInstance(ConsumerType.ContractSchema.CommitOptionsType);
            // Batch and completion options share one contract type but come from separate manifest
            // fields.
            this.GatherCommitOptions = config.batchCommitOptions != null ? config.batchCommitOptions.ToObject(ConsumerType.ContractSchema.CommitOptionsType) : Activator.CreateInstance(ConsumerType.ContractSchema.CommitOptionsType);
        }
    }
    public class OrchestratorTarget
    {
        public string AssetTypeId { get; set; }
        public IAssetTypeInformation AssetType { get; }
        public object Config { get; set; }
        public OrchestratorConsumer[] Consumers { get; set; }
        public OrchestratorTargetGather[] Gather { get; set; }
        internal OrchestratorTarget(ICollectorSession session, SessionCollectionConfig targetConfig)
        {
            this.AssetType = session.GetAssetType(targetConfig.id) ?? throw new InvalidOperationException($"Asset type Id {targetConfig.id} not found");
            this.AssetTypeId = targetConfig.id;
            this.Config = targetConfig.config != null ? targetConfig.config.ToObject(this.AssetType.ContractSchema.ConfigClass) : Activator.CreateInstance(this.AssetType.ContractSchema.ConfigClass);
            this.Gather = targetConfig.gather.Select(r => new OrchestratorTargetGather(this.AssetType, r)).ToArray();
            // Consumers are optional: with no consumers entry this property is null rather than an
            // empty array. The session also serves as the consumer type provider.
            this.Consumers = targetConfig.consumers?.Select(r => new OrchestratorConsumer(session, r)).ToArray();
        }
    }
}
