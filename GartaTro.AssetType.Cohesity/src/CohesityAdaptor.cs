/*
 * Collects configuration data from a Cohesity cluster and writes it as JSON entries to a manifest
 * consumer. GatherAsync runs two progress steps in order: Initialize, then CollectResources.
 * InitializationCallback checks credentials by logging in and returns the host and user as JSON.
 * CollectResources writes a host.json entry and builds eight resource collectors that share one
 * config, logger and connector. It hands them to a MainCollector and drains its tasks in
 * completion order through ProcessCollection. Failures during collection are logged and rethrown
 * inside a CohesityCollectorException.
 */
using GartaTro.AssetType.Cohesity.Collector;
using GartaTro.AssetType.Cohesity.Exceptions;
using GartaTro.AssetType.Cohesity.Interfaces;
using GartaTro.Collector.Cohesity.Collectors;
using GartaTro.Collector.Cohesity.Configurations;
using GartaTro.Collector.Cohesity.Models;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Cohesity.Connector;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Cohesity.Utilities;
using GartaTro.Collector.Cohesity.Utilities.Logging;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using GartaTro.AssetType.Cohesity.Config;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CohesityProgressDetails = GartaTro.Collector.Cohesity.Utilities.Progress.IProgressDetails;
using LogLevel = GartaTro.Collector.Cohesity.Utilities.Logging.LogLevel;

namespace GartaTro.AssetType.Cohesity
{
    /// <summary>
    /// Encapsulates implementation for collecting data from a Cohesity host.
    /// </summary>
    [AdaptorConfig("COHESITY",
        "Cohesity",
        "Cohesity Asset collector",
        AdaptorFlag.None,
        null,
        @"{'ConfigClass':'GartaTro.Collector.Cohesity.Configurations.Config, GartaTro.Collector.Cohesity, Version=1.0.0.0', 
                       'GatherTypes':[
                        {'GatherType':'config', 'OptionsClass': null}
                       ]
                      }")]
    public class CohesityAdaptor : AssetAdaptorBase
    {
        private readonly IConfig _config;
        private readonly CohesityLogger _cohesityLogger;
        private readonly ICohesityConnector _cohesityConnector;
        private readonly CohesityInformation _assetInfo;
        private readonly ICohesityValidator _validator;

        /// <summary>
        /// The connector built here is the single instance shared by the validator and by every
        /// collector created later, so login state and settings come from one place.
        /// </summary>
        public CohesityAdaptor(IAssetType assetType, IConfig config) : base(assetType, null)
        {
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.ClusterIp, "ClusterIp");
            Enforce.NotNullOrWhitespace(config.Username, "Username");
            // Password is checked only for null, so an empty password passes here while a blank
            // ClusterIp or Username is rejected.
            Enforce.NotNull(config.Password, "Password");
            _config = config;
            _cohesityLogger = new CohesityLogger(base.Trace);
            _cohesityConnector = new CohesityConnector(_cohesityLogger, config);
            _validator = new CohesityValidator(_cohesityConnector, base.Trace);
            TargetFolder = "Collection";
            // Only host and user are kept; this object becomes the initialization result and its
            // Host feeds host.json, so the password never reaches either.
            _assetInfo = new CohesityInformation
            {
                Host = _config.ClusterIp,
                User = _config.Username
            };
            base.Trace.Debug("New instance of CohesityAdaptor created.");
        }

        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(consumer, nameof(consumer));
            Enforce.NotNull(progress, nameof(progress));

            Trace.Info("Collecting Configuration...");
            // The step count of 2 matches the two NextStepProgress calls below; adding a step
            // without raising it would skew the overall percentages.
            var stepProgressHandler = new StepProgressHandler(progress, 2, Trace);
            // Initialize completes before any entry is added, so a failed start leaves the
            // consumer untouched.
            await Initialize(stepProgressHandler.NextStepProgress("Initialize"), cancellationToken);
            var collectResourceProgress = stepProgressHandler.NextStepProgress("Collecting Resources");
            await CollectResources(consumer, collectResourceProgress, cancellationToken);
            Trace.Info("Configuration Collected successfully.");
        }

        private async Task CollectResources(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // This check sits outside the try block, so early cancellation surfaces as a plain
            // OperationCanceledException rather than being wrapped.
            if (cancellationToken.IsCancellationRequested)
                throw new OperationCanceledException();

            try
            {
                var collectors = new List<ICollector>
                {
                    new NetworkCollector(_config, _cohesityLogger, _cohesityConnector),
                    new RestoreCollector(_config, _cohesityLogger, _cohesityConnector),
                    new ClusterCollector(_config, _cohesityLogger, _cohesityConnector),
                    new StatsCollector(_config, _cohesityLogger, _cohesityConnector),
                    new VaultCollector(_config, _cohesityLogger, _cohesityConnector),
                    new AuditLogsCollector(_config, _cohesityLogger, _cohesityConnector),
                    new RemoteCollector(_config, _cohesityLogger, _cohesityConnector),
                    new ProtectionCollector(_config, _cohesityLogger, _cohesityConnector),
                };
                await consumer.Add(await MakeManifestEntry<MemoryBlob>("host.json", EntryDataTypes.Json, "\"" + _assetInfo.Host + "\""), cancellationToken);
                var cohesityCollector = new MainCollector(_config, _cohesityLogger, _cohesityConnector, collectors);

                // Progress<T> forwards each Cohesity percentage to the outer reporter through an
                // explicit cast to ProgressDetails, bridging the two unrelated progress types.
                var cohesityProgress = new Progress<CohesityProgressDetails>(prg =>
                {
                    progress.Report((ProgressDetails)prg.ProgressPercentage);
                });

                using (var scope = new LoggerScope(_cohesityLogger, LogLevel.Info, "Collecting all Cohesity resources"))
                {
                    var totalResourceCount = await ProcessCollection(cohesityCollector, cohesityProgress, consumer, cancellationToken);
                    scope.Completed(totalResourceCount);
                    // The progress bar is completed only after every task has been drained.
                    cohesityCollector.CompleteProgressBar(cohesityProgress);
                }
            }
            catch (Exception ex)
            {
                // Any exception raised while collecting, including cancellation from inside a
                // task, is logged and then rethrown as CohesityCollectorException with the
                // original as inner exception.
                Trace.Error(ex.Message, ex);
                throw new CohesityCollectorException("Collection failed.", ex);
            }
        }

        /// <summary>
        /// Consumes tasks as they finish rather than in list order, so one slow collector does not
        /// hold back entries from faster ones. Returns the number of finished tasks.
        /// </summary>
        private async Task<int> ProcessCollection(IMainCollector collector, IProgress<CohesityProgressDetails> progress, IManifestConsumer consumer, CancellationToken cancellationToken)
        {
            var collectionTasks = collector.GetCollectionTasks(progress, cancellationToken).ToList();
            var totalResourceCount = 0;

            while (collectionTasks.Any())
            {
                // The finished task is removed so the next WhenAny waits only on the rest; with
                // eight collectors, for example, the loop runs once per task.
                var finishedTask = await Task.WhenAny(collectionTasks);
                collectionTasks.Remove(finishedTask);
                // The task has already finished, so Result does not block; a faulted task throws
                // here and ends the loop, leaving the remaining tasks unawaited.
                var result = finishedTask.Result;

                if (result.Stream != null)
                {
                    // The stream is disposed only after consumer.Add returns, so the entry is
                    // built and added while it is still open.
                    using (var stream = result.Stream)
                    {
                        // The entry name joins collector and resource, for example collector
                        // Cluster and resource Nodes give Cluster_Nodes.json.
                        var entryName = $"{result.Collector}_{result.Resource}.json";
                        var entry = await MakeManifestEntry<TempFile>(entryName, EntryDataTypes.Json, stream);
                        await consumer.Add(entry, cancellationToken);
                    }
                }
                // Every finished task is counted, including those that returned no stream, so the
                // total can exceed the number of entries written.
                totalResourceCount++;
            }

            return totalResourceCount;
        }

        /// <summary>
        /// Reports 20 percent, then logs in through the validator, which throws
        /// CohesityConnectionException on failure. On success it reports 100 percent and returns
        /// the asset info as a JObject with Host and User. The "initialized" message is logged
        /// before the login check.
        /// </summary>
        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Debug("Initializing Cohesity Adaptor...");
            progress.Report((ProgressDetails)20d);
            Trace.Debug("Cohesity Adaptor is initialized.");

            await _validator.ValidateCredentials(cancellationToken);
            progress.Report((ProgressDetails)100d);
            return JObject.FromObject(_assetInfo);
        }
    }
}
