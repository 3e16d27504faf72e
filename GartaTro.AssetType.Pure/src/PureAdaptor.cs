/*
 * Pure asset type: the session finds it by [AdaptorConfig] and builds it from a PureConfig.
 * Initialization logs in and reads the array's name, id and version. The config gather writes one
 * JSON file per resource; configAndPerformance writes the same files plus the performance history
 * for the chosen duration.
 */
using GartaTro.AssetType.Pure.Config;
using GartaTro.AssetType.Pure.Helper;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Pure
{
    [AdaptorConfig("PURE", "Pure", "Pure Collector",
        gatherTypes: @"{'ConfigClass':'GartaTro.AssetType.Pure.Config.PureConfig, GartaTro.AssetType.Pure',
                       'InformationClass':'GartaTro.AssetType.Pure.Config.PureInformation, GartaTro.AssetType.Pure',
                       'GatherTypes':[
                        {'GatherType':'config', 'OptionsClass':null},
                        {'GatherType':'configAndPerformance', 'OptionsClass':'GartaTro.AssetType.Pure.Config.PurePerformanceOptions, GartaTro.AssetType.Pure'}
                       ]
                      }")]
    public class PureAdaptor : AssetAdaptorBase
    {
        private readonly IPureProvider _provider;

        public PureAdaptor(IAssetTypeInformation assetType, PureConfig configuration) : base(assetType)
        {
            Enforce.NotNull(configuration, nameof(configuration));
            _provider = new PureProvider(Trace, configuration, new PureConnector(Trace, configuration));
            TargetFolder = "Collection";
        }

        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var steps = new StepProgressHandler(progress, 2, Trace);
            await _provider.Authenticate(steps.NextStepProgress("Logging in..."), cancellationToken);
            var information = await _provider.GatherAssetInfo(steps.NextStepProgress("Getting array information..."), cancellationToken);
            steps.Complete();
            return JObject.FromObject(information);
        }

        public override Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            return _provider.GatherConfig(progress, cancellationToken, (name, json) => AddJson(consumer, name, json, cancellationToken));
        }

        public async Task GatherAsync(PurePerformanceOptions options, IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var steps = new StepProgressHandler(progress, 2, Trace);
            await GatherAsync(consumer, steps.NextStepProgress("Collecting configuration..."), cancellationToken);
            await _provider.GatherPerformance(options, steps.NextStepProgress("Collecting performance..."), cancellationToken, (name, json) => AddJson(consumer, name, json, cancellationToken));
            steps.Complete();
        }

        private async Task AddJson(IManifestConsumer consumer, string name, string json, CancellationToken cancellationToken)
        {
            await consumer.Add(await MakeManifestEntry<MemoryBlob>($"{name}.json", EntryDataTypes.Json, json), cancellationToken);
        }
    }
}
