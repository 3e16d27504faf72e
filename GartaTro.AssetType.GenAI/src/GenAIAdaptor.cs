/*
 * Plugs a storage-style collector into the asset pipeline. The attribute registers a plain config
 * gather and a config-and-performance gather, and the constructor builds or accepts the connector
 * that every fetch goes through. InitializationCallback fetches model and version and returns
 * them, with host and user, as a JSON description of the asset. GatherAsync fetches version, hosts
 * and volumes in that order, adding each result to the consumer as a manifest entry before the
 * next fetch starts. The options overload runs that whole gather first, so performance entries
 * always follow the configuration ones.
 */
using GartaTro.AssetType.GenAI.Config;
using GartaTro.AssetType.GenAI.Helpers;
using GartaTro.AssetType.GenAI.Resources;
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

namespace GartaTro.AssetType.GenAI
{
    /// <summary>
    /// The JSON in the last argument uses single quotes and names GenAIConfig as the config class.
    /// It lists two gather types, and only configAndPerformance has an options class:
    /// GenAIPerformanceOptions, which is the extra parameter of the second GatherAsync.
    /// </summary>
    [AdaptorConfig("GENAI", "GenAI", "GartaTro Collector" +
        " asset type collector implementation for GenAI", 
        AdaptorFlag.None, null,
        "{'ConfigClass':'GartaTro.AssetType.GenAI.Config.GenAIConfig, GartaTro.AssetType.GenAI, Version=1.0.0.0', " +
        "\r\n\x20                      'GatherTypes':[" +
        "\r\n\x20                       {'GatherType':'configAndPerformance', 'OptionsClass':'GartaTro.AssetType.GenAI.Config.GenAIPerformanceOptions, GartaTro.AssetType.GenAI, Version=1.0.0.0'}," +
        "\r\n\x20                       {'GatherType':'config', 'OptionsClass': null}" +
        "\r\n\x20                      ]" + "\r\n\x20                     }"
    )]
    public class GenAIAdaptor : AssetAdaptorBase
    {
        private readonly GenAIConfig _config;
        /// <summary>
        /// Not readonly because InitializationCallback rebuilds it from _config when it is null.
        /// </summary>
        private IGenAIConnector _connection;

        //AssetAdaptorBase subclass constructor
        public GenAIAdaptor(IAssetTypeInformation assetType, GenAIConfig config) :
            base(assetType, null)
        {
            // Checked before it is stored or handed to GenAIConnector, so no connector is built
            // from a missing config.
            Enforce.NotNull(config, "config");
            _config = config;
            TargetFolder = "Collection";     //If the config gatherer pushes its data to the executable path use an empty string otherwise use the Asset
            // Uses the Trace from the base class, whose constructor has already run at this point.
            _connection = new GenAIConnector(Trace, config);
            Trace.Debug("New instance of GenAIAdaptor created.");
        }

        //for unit tests
        public GenAIAdaptor(IAssetTypeInformation assetType, GenAIConfig config, IGenAIConnector connector) :
            base(assetType, null)
        {
            Enforce.NotNull(config, "config");
            // The injected connector takes the place of the GenAIConnector that the other
            // constructor builds, so tests can supply canned fetch results.
            Enforce.NotNull(connector, "connector");
            _config = config;
            TargetFolder = "Collection";     //If the config gatherer pushes its data to the executable path use an empty string otherwise use the Asset
            _connection = connector;
            Trace.Debug("New instance of GenAIAdaptor created.");
        }

        //Implement InitializationCallback method. Called by AssetAdaptorBase to get details about the Asset
        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Debug("Initializing GenAI Adaptor...");
            if (_connection == null)
            {
                _connection = new GenAIConnector(Trace, _config);
            }
            // Host and User come straight from the config, while Model and Version each take a
            // separate awaited FetchItem call, one after the other.
            var info = new GenAIInformation()
            {
                Host = _config.Host,
                User = _config.User,
                Model = await _connection.FetchItem("model", cancellationToken),
                Version = await _connection.FetchItem("version", cancellationToken),
            };
            Trace.Debug("GenAI Adaptor is initialized.");
            // The null-conditional call lets callers pass no reporter, and 100 is reported only
            // after both fetches have returned.
            progress?.Report(new ProgressDetails(Language.InitializationCallback_Connected, 100));
            // JObject.FromObject serializes every public property, so a property left unset
            // appears with a null value.
            return JObject.FromObject(info);
        }

        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Trace.Info("Collecting Configuration...");
            // There are three steps: version, host list and volumes. The version step uses
            // NextStep because FetchItem takes no reporter, while the two collection steps pass
            // the reporter from NextStepProgress into FetchCollection.
            var progress = new StepProgressHandler(progressReport, 3, Trace);
            //This section is for gathering and sending the configuration to the cloud.
            progress.NextStep(Language.GatherAsync_Gathering_Version);
            var data = await _connection.FetchItem("version", cancellationToken);
            // The version string goes in as a MemoryBlob named version.txt, while the collections
            // below become TempFile entries. Each Add is awaited before the next fetch, so entries
            // reach the consumer in this order.
            await consumer.Add(await
                MakeManifestEntry<MemoryBlob>("version.txt", data), cancellationToken);
            var collection = await _connection.FetchCollection("hosts", 
                    progress.NextStepProgress(Language.GatherAsync_Gathering_Host_List), cancellationToken);
            await consumer.Add(await
                MakeManifestEntry<TempFile>("hostlist.json", collection), cancellationToken);
            collection = await _connection.FetchCollection("volumes",
                    progress.NextStepProgress(Language.GatherAsync_Gathering_Volumes), cancellationToken);
            await consumer.Add(await
                MakeManifestEntry<TempFile>("volumelist.json", collection), cancellationToken);
            // Create TempFile Objects for each item of configuration data Gather and Add it to the consumer object pipeline in the AssetAdaptorBase, this will be pushed to the cloud

            //The last step of the adaptor is to call the complete method of the ProgressHandler component to complete the task!
            progress.Complete(Language.GatherAsync_Complete);
            Trace.Info("Configuration Collected successfully.");
        }

        /// <summary>
        /// The whole configuration gather, with its own three-step handler, reports through the
        /// first NextStepProgress here, so its progress is nested inside one outer step.
        /// </summary>
        public async Task GatherAsync(GenAIPerformanceOptions options, IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Trace.Info("Collecting Configuration & Performance...");
            var progress = new StepProgressHandler(progressReport, 4, Trace);

            //First you should call the GatherAsync to gather the configuration data
            await GatherAsync(consumer, progress.NextStepProgress(Language.GatherAsync_Config), cancellationToken);

            //Then use the options information and call your performance related gathering methods and send results to the cloud.
            //Do not forget to report progress of performance gathering
            var data = await _connection.FetchCollection("volumeshistory", progress.NextStepProgress(Language.GatherAsync_Gathering_Volumes_Performance), cancellationToken);
            await consumer.Add(await
                MakeManifestEntry<TempFile>("volperf.json", data), cancellationToken);
            // The array history is fetched only after the volume history entry has been added, and
            // data is reused for it.
            data = await _connection.FetchCollection("arrayhistory", progress.NextStepProgress(Language.GatherAsync_Gathering_Array_Performance), cancellationToken);
            await consumer.Add(await
                MakeManifestEntry<TempFile>("arrayperf.json", data), cancellationToken);

            //The last step of the adaptor is to call the complete method of the ProgressHandler component to complete the task!
            progress.Complete(Language.GatherAsync_Complete);
            Trace.Info("Configuration&Performance Collected successfully.");
            Trace.Info($"Performance gathering options {options}");
        }

    }
}
