/*
 * One parsed collection script (made by CollectorOrchestrator.MakeCollectionConfig*), its session,
 * consumers and targets, and the run that gathers every target into the consumers and commits them.
 * The run follows the older framework's run loop (Collect / DoCollections / DoCollection).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Session;
using GartaTro.Collector.Telemetry;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Next.Orchestrator
{
    public class OrchestratorCollection
    {
        public string Name { get; }
        public ICollectorSession Session { get; }
        public OrchestratorConsumer[] Consumers { get; }
        public OrchestratorTarget[] Targets { get; }
        private ITrace TraceLog { get; }

        /// <summary>
        /// Starts a session from the script's "config" block (read as the meta configuration) and
        /// resolves every consumer and target against it; an unknown id throws here.
        /// </summary>
        internal static OrchestratorCollection Make(CollectionConfig config, ITrace logger, IPlatformInfo platformInfo, ITelemetryCollector telemetryCollector)
        {
            Enforce.NotNull(config, nameof(config));
            var session = new CollectorSession((MetaConfiguration)(config.config ?? new JObject()), logger, platformInfo, telemetryCollector);
            return new OrchestratorCollection(session, config);
        }

        private OrchestratorCollection(ICollectorSession session, CollectionConfig config)
        {
            Session = session;
            Name = config.name;
            TraceLog = new ContextLogger(session.Log, "Orchestrator");
            Consumers = config.consumers?.Select(r => new OrchestratorConsumer(session, r)).ToArray() ?? new OrchestratorConsumer[0];
            Targets = config.collect?.Select(r => new OrchestratorTarget(session, r)).ToArray() ?? new OrchestratorTarget[0];
        }

        /// <summary>
        /// Collect is the primary function to run an entire collection script, collecting from one
        /// or more targets into one or more consumers. At the end of a successful run the collected
        /// data is in the consumers.
        /// </summary>
        public async Task RunAsync(IProgress<IProgressDetails> progress_reporter, CancellationToken cancellationToken)
        {
            var progress = new StepProgressHandler(progress_reporter, 2, TraceLog);
            TraceLog.Info($"Collection {Name} started.");

            if (!Targets.Any())
            {
                progress.Complete("Complete. No collections.");
                return;
            }

            var overallConsumers = new List<Tuple<IManifestConsumer, OrchestratorConsumer>>();
            foreach (var consumerConfig in Consumers)
            {
                var consumer = await Session.MakeManifestConsumerAsync(consumerConfig.Config, progress.NextStepProgress("Initializing consumer " + consumerConfig.ConsumerTypeId), cancellationToken);
                TraceLog.Info($"Consumer {consumerConfig.ConsumerTypeId} Instance InstanceId: {consumer.InstanceId}");
                overallConsumers.Add(new Tuple<IManifestConsumer, OrchestratorConsumer>(consumer, consumerConfig));
            }

            await DoCollections(overallConsumers, cancellationToken, progress.NextStepProgress(""));

            progress.Complete("All Done");
        }

        private async Task DoCollections(List<Tuple<IManifestConsumer, OrchestratorConsumer>> overallConsumers, CancellationToken cancellationToken, IProgress<IProgressDetails> progress_reporter)
        {
            var progress = new StepProgressHandler(progress_reporter, Targets.Length, TraceLog);

            foreach (var collection in Targets)
            {
                await DoCollection(collection, overallConsumers, cancellationToken, progress.NextStepProgress("Collecting from " + collection.AssetTypeId));
            }

            progress.Complete("All Collections Done.");
        }

        private async Task DoCollection(
            OrchestratorTarget collection,
            List<Tuple<IManifestConsumer, OrchestratorConsumer>> overallConsumers,
            CancellationToken cancellationToken,
            IProgress<IProgressDetails> progress_reporter)
        {
            // Steps: connection, consumers (or the default one), one per gather and one commit
            // per consumer.
            var progress = new StepProgressHandler(progress_reporter, 2 +
                (collection.Consumers?.Length ?? 1) + overallConsumers.Count +
                collection.Gather.Length * 2,
                TraceLog);

            var conn = await ((IAssetType)collection.AssetType).MakeAsync(collection.Config, progress.NextStepProgress("Initializing Collector..."), cancellationToken);

            var manifestConsumers = new List<Tuple<IManifestConsumer, OrchestratorConsumer>>(overallConsumers);
            // A default SaveToFilesystem consumer is added only when neither level defines one.
            if (!manifestConsumers.Any() && (collection.Consumers == null || collection.Consumers.Any() == false))
            {
                progress.NextStep($"No consumers set. Using default consumer (SaveToFileSystem)...");

                // Default Consumer
                var json = new { Path = Path.Combine(Directory.GetCurrentDirectory(), $"{collection.AssetTypeId}_{DateTime.Now.ToString("yyyy-dd-M-HH-mm")}") };

                TraceLog.Info($"No Consumer(s) specified. Adding default SaveToFilesystem - Folder: {json.Path} ");
                manifestConsumers.Add(new Tuple<IManifestConsumer, OrchestratorConsumer>(await Session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(json), progress.NextStepProgressDouble(), cancellationToken), null));
            }
            foreach (var consumerConfig in collection.Consumers ?? new OrchestratorConsumer[0])
            {
                var consumer = await Session.MakeManifestConsumerAsync(consumerConfig.Config, progress.NextStepProgress("Initializing consumer " + consumerConfig.ConsumerTypeId), cancellationToken);
                TraceLog.Info($"Consumer {consumerConfig.ConsumerTypeId} Instance InstanceId: {consumer.InstanceId}");
                manifestConsumers.Add(new Tuple<IManifestConsumer, OrchestratorConsumer>(consumer, consumerConfig));
            }

            // Only the first consumer receives the gathered entries; every later consumer receives,
            // before each commit, what the first one's Manifest holds and it has not received yet,
            // so a file that a later gather writes again reaches it once, in its last form.
            var first = manifestConsumers.First().Item1;
            var forwarded = new HashSet<IManifestEntryConsumable>(first.Manifest.Entries);
            async Task Forward()
            {
                var gathered = first.Manifest.Entries.Where(forwarded.Add).ToList();
                foreach (var consumer in manifestConsumers.Skip(1))
                    foreach (var entry in gathered)
                        await consumer.Item1.Add(entry, cancellationToken);
            }

            foreach (var gather in collection.Gather)
            {
                if (gather.Delay > TimeSpan.Zero)
                    await Task.Delay(gather.Delay, cancellationToken);

                if (gather.GatherOptions != null)
                    await conn.GatherAsync(gather.GatherOptions, first, progress.NextStepProgress($"Gathering {gather.GatherType}..."), cancellationToken);
                else
                    await first.Add(await conn.Gather(gather.GatherType, null, progress.NextStepProgressDouble($"Gathering {gather.GatherType}..."), cancellationToken), cancellationToken);

                progress.NextStep($"Adding {gather.GatherType} gathering to consumers");

                // Consumers may commit each gather as it arrives, with their batch options.
                if (gather.CommitGathered)
                {
                    await Forward();
                    foreach (var consumer in manifestConsumers)
                        await Commit(consumer.Item1, consumer.Item2?.GatherCommitOptions, new Progress<IProgressDetails>(), cancellationToken);
                }
            }

            await Forward();
            // Commit only after every gather has been added to every consumer.
            foreach (var consumer in manifestConsumers)
            {
                await Commit(consumer.Item1, consumer.Item2?.CompletionCommitOptions,
                    progress.NextStepProgress($"Committing Consumer {consumer.Item1.InstanceId}..."), cancellationToken);
            }

            progress.Complete();
        }

        private static Task Commit(IManifestConsumer consumer, object commitOptions, IProgress<IProgressDetails> progress, CancellationToken cancellationToken) =>
            commitOptions == null
                ? consumer.CommitAsync(progress, cancellationToken, default)
                : consumer.CommitAsync(commitOptions, progress, cancellationToken, default);
    }
}
