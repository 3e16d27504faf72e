/*
 * Forms the shared base for consumers that take manifest entries, keep them in their own manifest
 * and pass each one on to any chained consumers. Entries arrive one at a time, from another
 * manifest, or from a blocking queue, and every path goes through the single-entry Add with its
 * before and after callbacks. Commit chooses between the plain CommitAsync, a typed CommitAsync
 * overload found by reflection, and the JObject-based Commit, according to the consumer type's
 * contract schema. Initialize runs the initialization callback once, and SaveWarningsFile rolls up
 * the collection warnings of the entries' source adapters into a JSON file that is then added back
 * as an entry.
 */
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Exceptions;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.ManifestConsumer
{
    /// <summary>
    /// Subclasses commit by overriding the plain CommitAsync, by declaring a public CommitAsync
    /// that takes their commit options type, or by overriding Commit, and they may override the Add
    /// callbacks and InitializationCallback.
    /// </summary>
    public abstract class ManifestConsumerBase : RuntimeObjectBase, IManifestConsumer, IManifestConsumerInformation
    {
        protected ManifestConsumerBase(IManifestConsumerTypeInformation consumerType, JObject consumerConfig)
            : base("ManifestConsumer", consumerType?.Name)
        {
            Enforce.NotNull(consumerType, nameof(consumerType));
            // ConsumerType is assigned before Information is built, because Session reads through
            // ConsumerType and would be null otherwise.
            ConsumerType = consumerType;
            // A missing config becomes an empty JObject, so derived classes can read Config
            // without a null check.
            Config = consumerConfig ?? new JObject();
            _manifest = new GartaTro.Collector.Next.Manifest.Manifest(consumerType?.Session);
            // Information starts with the identity values of this instance; Initialize later
            // merges whatever InitializationCallback returns into it.
            Information = new JObject { ["InstanceId"] = InstanceId, ["ConsumerTypeId"] = consumerType?.Id, ["ConsumerTypeName"] = consumerType?.Name, ["InstanceSessionId"] = Session?.InstanceId, ["InstanceCreationTimestamp"] = CreationTimestamp };
            Trace = new ContextLogger(consumerType?.Session?.Log, InstanceId);
            Trace.Debug("Manifest consumer created.");
        }

        #region BaseConsumerProperties
        public IManifestConsumerTypeInformation ConsumerType { get; }
        public ICollectorSessionInformation Session => ConsumerType?.Session;
        /// <summary>
        /// Local store of every entry this consumer has accepted; AddManifestConsumer replays it to
        /// consumers chained later, and SaveWarningsFile reads the entries' source adapters from
        /// it.
        /// </summary>
        private readonly IManifest _manifest;
        public IManifestConsumable Manifest => _manifest;
        public JObject Information { get; }
        protected JObject Config { get; }
        protected ITrace Trace { get; }

        public IEnumerable<AssetAdaptorCollectionWarning> Warnings => _warnings;
        /// <summary>
        /// Stays null until SaveWarningsFile has rolled up warnings, and stays null or empty when
        /// no adapter reported any.
        /// </summary>
        private IEnumerable<AssetAdaptorCollectionWarning> _warnings;

        public string WarningsFileName => _warningsFileName;
        /// <summary>
        /// Set by GenerateWarningsFile and read by AddFilesToConsumer, so it is null until the
        /// first warnings file is written.
        /// </summary>
        private string _warningsFileName;
        #endregion BaseConsumerProperties
        /// <summary>
        /// The default only logs and returns a completed task; consumers with long-running work
        /// override it to stop that work.
        /// </summary>
        public virtual Task Abort(CancellationToken cancellationToken)
        {
            Trace.Debug("Abort Requested. No action defined.");
            return Task.FromResult(false);
        }
        /// <summary>
        /// Runs after the entry is stored in this consumer's manifest and before it is sent to
        /// chained consumers; it receives the entry returned by OnAddingItemCallback.
        /// </summary>
        protected virtual Task OnItemAddedCallback(IManifestEntryConsumable entry, CancellationToken cancellationToken)
        {
            //Nop
            return Task.FromResult(entry);

        }
        /// <summary>
        /// The returned entry is what this consumer keeps in its own manifest and passes on to
        /// chained consumers, so an override can wrap or replace it.
        /// </summary>
        protected virtual Task<IManifestEntryConsumable> OnAddingItemCallback(IManifestEntryConsumable entry, CancellationToken cancellationToken)
        {
            return Task.FromResult(entry);
            //Nop
        }
        /// <summary>
        /// Existing entries are replayed to the new consumer first, without cancellation, and only
        /// then is it registered, so it ends up with every entry already held plus those added
        /// later.
        /// </summary>
        public async Task AddManifestConsumer(IManifestConsumer manifestConsumer)
        {
            Enforce.NotNull(manifestConsumer, nameof(manifestConsumer));
            //Add any existing entries to the new consumer
            foreach (var entry in Manifest.Entries)
            {
                await manifestConsumer.Add(entry, CancellationToken.None);
            }
            _manifestConsumers.Add(manifestConsumer);

        }
        public virtual async Task Add(IManifestEntryConsumable entry, CancellationToken cancellationToken)
        {
            // A null entry is ignored rather than rejected.
            if (entry == null)
            {
                return;
            }
            var consumableEntry = await OnAddingItemCallback(entry, cancellationToken);
            Trace.Debug($"Adding single manifest Entry {(entry as IManifestEntryInformation).Name}.");
            _manifest.Add(consumableEntry, true);
            await OnItemAddedCallback(consumableEntry, cancellationToken);
            //parallel execution of adding
            var addTasks = _manifestConsumers.Select(consumer => consumer.Add(consumableEntry, cancellationToken));
            await Task.WhenAll(addTasks);
        }
        public async Task Add(IManifestConsumable entries, CancellationToken cancellationToken)
        {
            Enforce.NotNull(entries, nameof(entries));
            Trace.Debug($"Adding manifest with {entries.Count} entries.");
            // Entries are added one after another, each fully passed on before the next starts, so
            // their order is kept.
            foreach (var entry in entries.Entries)
            {
                await Add(entry, cancellationToken);
            }
        }

        public async Task Add(BlockingCollection<IManifestEntry> entries, CancellationToken cancellationToken)
        {
            if (entries == null)
            {
                throw new ArgumentNullException(nameof(entries));
            }

            Trace.Debug("Starting entries feeder....");
            // GetConsumingEnumerable blocks while the queue is empty and ends only after the
            // producer calls CompleteAdding and the queue is drained; cancellation ends it with an
            // OperationCanceledException.
            foreach (var entry in entries.GetConsumingEnumerable(cancellationToken))
            {
                // Each queued entry must also implement IManifestEntryConsumable, or the cast
                // throws InvalidCastException.
                await Add((IManifestEntryConsumable)entry, cancellationToken);
            }

            Trace.Debug("Adding Done. No more entries from this feeder.");
        }

        public ICollectionInfo CollectionInfo()
        {
            return new CollectionInfo(this);
        }

        /// <summary>
        /// With a schema but no commit options type this goes to the plain CommitAsync; with an
        /// options type it deserializes config into that type, or creates a default instance when
        /// config is null, and calls CommitAsync&lt;object&gt;; with no schema the base throws
        /// NotImplementedException, so such consumers commit only through an override of this
        /// method.
        /// </summary>
        public virtual Task Commit(IProgress<double> progress, CancellationToken cancellationToken, JObject config = null)
        {
            var overallProgress = new StepProgressHandlerDouble(progress, 1, Trace);
            //Check ContractSchema Schema if this method (old)is used.
            if (ConsumerType?.ContractSchema != null && ConsumerType.ContractSchema.CommitOptionsType == null)
            {
                return CommitAsync(overallProgress.NextStepProgress(), cancellationToken, default(PauseToken));
            }
            else if (ConsumerType?.ContractSchema?.CommitOptionsType != null)
            {
                // Example: with options type MyOptions and config {"Mode":"x"}, ToObject yields a
                // MyOptions whose runtime type then matches the schema inside CommitAsync<object>,
                // which hands it to the CommitAsync(MyOptions, ...) overload.
                return CommitAsync<object>(config == null ? Activator.CreateInstance(ConsumerType?.ContractSchema?.CommitOptionsType) : config.ToObject(ConsumerType?.ContractSchema?.CommitOptionsType), overallProgress.NextStepProgress(), cancellationToken, default(PauseToken));
            }
            else
            {
                throw new NotImplementedException("Legacy Commit");
            }
        }

        /// <summary>
        /// Cases are tried in order: the plain CommitAsync when no options type applies, then a
        /// typed overload found by reflection, and on NotImplementedException the JObject-based
        /// Commit, which is allowed only without a schema or with JObject as the options type.
        /// </summary>
        public async Task CommitAsync<TCommitOptions>(TCommitOptions config, IProgress<IProgressDetails> progress = null, CancellationToken cancellationToken = default, PauseToken pauseToken = default) where TCommitOptions : class, new()
        {
            //Check ContractSchema Schema if this method (new)is used.
            try
            {
                //Option 1 No commit options type (and ContractSchema present or no config)     Method without TCommitOptions for old consumers, just pass progress reporter
                if (ConsumerType?.ContractSchema?.CommitOptionsType == null && (ConsumerType?.ContractSchema != null || config == null))
                {
                    // A NotImplementedException thrown by the plain CommitAsync also lands in the
                    // fallback handler below.
                    await CommitAsync(progress, cancellationToken, pauseToken);
                    return;
                }

                //2) ContractSchema Exist and there is config
                //Method with options used
                if (config != null)
                {
                    // The runtime type must equal the options type exactly, so a subclass of it is
                    // rejected; MatchNotFoundException skips the legacy fallback and is only
                    // logged and rethrown.
                    if (ConsumerType?.ContractSchema != null && config.GetType() != ConsumerType.ContractSchema.CommitOptionsType)
                    {
                        throw new MatchNotFoundException($"Invalid Commit Options Type - Expected " + $"{ConsumerType?.ContractSchema?.CommitOptionsType?.Name}" + $" but got {config.GetType().Name}");
                    }
                }
                // At this point either the schema names an options type or config is non-null, so
                // the lookup type is never null; a consumer whose schema names MyOptions must
                // declare public CommitAsync(MyOptions, IProgress<IProgressDetails>,
                // CancellationToken, PauseToken) to be found here.
                MethodInfo commitMethod = GetType().GetMethod("CommitAsync", new[] { ConsumerType?.ContractSchema?.CommitOptionsType ?? config.GetType(), typeof(IProgress<IProgressDetails>), typeof(CancellationToken), typeof(PauseToken) });

                if (commitMethod == null)
                {
                    throw new NotImplementedException($"CommitAsync method accepting {config?.GetType().Name} not found");
                }

                // Config is null here only when the schema names an options type, so a default
                // instance of that type can always be created.
                var commitTask = (Task)commitMethod.Invoke(this, new object[] { config ?? Activator.CreateInstance(ConsumerType.ContractSchema.CommitOptionsType), progress, cancellationToken, pauseToken });
                await commitTask;
            }
            catch (NotImplementedException)
            {
                //Option 3 ContractSchema is null, probably because of dynamic consumer type manager

                if (ConsumerType?.ContractSchema != null)
                {
                    // Any schema whose options type is not JObject means the typed overload was
                    // required, so the exception is rethrown instead of falling back.
                    if (ConsumerType?.ContractSchema?.CommitOptionsType != typeof(JObject))
                    {
                        throw; //Not Compatible
                    }
                }
                // The fallback needs a legacy Commit override; the base Commit would lead back here.
                if (GetType().GetMethod(nameof(Commit), new[] { typeof(IProgress<double>), typeof(CancellationToken), typeof(JObject) })?.DeclaringType == typeof(ManifestConsumerBase))
                {
                    throw;
                }

                Trace.Debug("New pattern Method not found. Fallback to Legacy Commit");
                var overallProgress = new StepProgressHandler(progress, 1, Trace);
                // This inner handler is needed because an exception thrown inside a catch block is
                // not caught by the sibling catch below, so fallback failures would otherwise go
                // unlogged.
                try
                {
                    //If no config, commit without config
                    if (config == null)
                    {
                        await Commit(overallProgress.NextStepProgressDouble(), cancellationToken, null);
                    }
                    //If config is a JObject, just invoke commit by JObject
                    else if (config is JObject json)
                    {
                        await Commit(overallProgress.NextStepProgressDouble(), cancellationToken, json);
                    }
                    else //Not an JObject, Convert to JObject, using above 'Option 3'
                    {
                        // JObject.FromObject turns the typed options' public properties into JSON
                        // properties for the legacy Commit.
                        await Commit(overallProgress.NextStepProgressDouble(), cancellationToken, JObject.FromObject((object)config));
                    }
                }
                catch (Exception ex)
                {
                    Trace.Error("Consumer Failed Commit.", ex);
                    throw;
                }
            }
            catch (Exception ex)
            {
                Trace.Error("Consumer Failed Commit.", ex);
                throw;
            }
        }
        /// <summary>
        /// The default is allowed only when there is no schema or the options type is JObject, and
        /// then it runs Commit without config; any other schema gets NotImplementedException, which
        /// sends CommitAsync&lt;T&gt; into its fallback check.
        /// </summary>
        public virtual Task CommitAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, PauseToken pauseToken = default)
        {
            //Maintain previous implementation
            if (ConsumerType?.ContractSchema != null && ConsumerType.ContractSchema.CommitOptionsType != typeof(JObject))
            {
                throw new NotImplementedException("CommitAsync");
            }
            var overallProgress = new StepProgressHandler(progress, 1, Trace);
            return Commit(overallProgress.NextStepProgressDouble(), cancellationToken);

        }

        /// <summary>
        /// The default reports progress 100 and returns Information itself; overrides return extra
        /// properties to merge into Information.
        /// </summary>
        protected virtual Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            progress?.Report(new ProgressDetails(100));
            return Task.FromResult(Information);
        }

        public async Task<JObject> Initialize(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // The semaphore admits one caller at a time, so concurrent callers cannot run
            // InitializationCallback twice; the wait honors cancellation.
            await _initSemaphore.WaitAsync(cancellationToken);
            try
            {
                if (!_initializationComplete)
                {
                    // If the callback throws, the flag stays false and the next call tries again,
                    // while the finally block still releases the semaphore.
                    var consumerInfo = await InitializationCallback(progress, cancellationToken);

                    // Merge uses Json.NET defaults: properties from consumerInfo are added or
                    // replace existing ones, nested objects merge, arrays are concatenated and
                    // null values are ignored.
                    if (consumerInfo != null)
                    {
                        //Merge the properties
                        Information.Merge(consumerInfo);
                    }

                    Trace.Info($"Consumer Initialized. {Information}");
                    _initializationComplete = true;
                }

                //Send back the information now 
                return Information;
            }
            finally
            {
                _initSemaphore.Release();
            }
        }
        /// <summary>
        /// Does nothing unless the session has the warning feature enabled; failures after that
        /// check are logged and not rethrown.
        /// </summary>
        public async Task SaveWarningsFile(CancellationToken cancellationToken)
        {
            if (!Session.Feature.IsEnabled("11_2023_50067_WARNING_FACILITY"))
            {
                return;
            }

            try
            {

                // Distinct source adapters of all held entries, skipping entries without a source
                // or with a blank InstanceId; Distinct uses the adapters' own equality, and the
                // deferred query is evaluated again by Any, by the roll-up and by First.
                var adapterInformations = Manifest.Entries.Select(x => ((IManifestEntryInformation)x).SourceInstance).Where(x => x != null && !string.IsNullOrWhiteSpace(x.InstanceId)).Distinct();

                if (!adapterInformations.Any())
                {
                    return;
                }

                _warnings = GenerateWarningsRolledUp(adapterInformations, cancellationToken);

                if (_warnings == null || !_warnings.Any())
                {
                    return;
                }

                // The first adapter's asset type id names the file, even when entries come from
                // adapters of several asset types.
                var warningCategory = adapterInformations.First().AssetType.Id;
                // Must run before AddFilesToConsumer, because it sets the WarningsFileName that
                // the entry is built from.
                GenerateWarningsFile(warningCategory);
                await AddFilesToConsumer(cancellationToken);

                Trace.Debug("SaveWarningsFile: Successfully completed warnings file save process.");
            }
            catch (Exception e)
            {
                Trace.Error("SaveWarningsFile: Error saving warnings file.", e);
            }
        }

        /// <summary>
        /// Merges warnings from all adapters by Code: the first warning seen for a code is kept and
        /// later ones append their details to it, so the adapters' own warning objects are changed.
        /// Example: code 7 with details for entities a and b from one adapter and b and c from
        /// another yields one code 7 warning with a, b, b, c, reduced below to a, b, c with Count
        /// 3.
        /// </summary>
        public IEnumerable<AssetAdaptorCollectionWarning> GenerateWarningsRolledUp(IEnumerable<IAssetAdaptorInformation> adapters, CancellationToken cancellationToken)
        {
            //Rolldown the AssetAdaptorCollectionWarning warnings
            var rollDownWarnings = adapters
                .SelectMany(a => a.Warnings);

            var warningRollUpMap = new Dictionary<long, AssetAdaptorCollectionWarning>();
            foreach (var warning in rollDownWarnings)
            {
                if (!warningRollUpMap.ContainsKey((long)warning.Code))
                {
                    warningRollUpMap.Add((long)warning.Code, warning);
                    continue;
                }

                warningRollUpMap.TryGetValue((long)warning.Code, out AssetAdaptorCollectionWarning rollUpValue);

                // A kept warning with no details takes over the later warning's list itself, not a
                // copy, so later additions also go into that list.
                if (!rollUpValue.Details.Any())
                {
                    rollUpValue.Details = warning.Details;
                    continue;
                }

                rollUpValue.Details.AddRange(warning.Details);
            }

            // Sorted by ascending Severity value; the ordering is deferred over a materialized
            // list, so each enumeration of the result sorts the same warning objects again.
            var sortedFromHighestToLowSeverity = warningRollUpMap
                .Values
                .ToList()
                .OrderBy(x => x.Severity);

            sortedFromHighestToLowSeverity
                .ToList()
                .ForEach(warning =>
                {
                    // Null details are dropped and one detail is kept for each AffectedEntity.
                    var deDupedDetails = warning.Details
                            .Where(d => d != null)
                            .DistinctBy(d => d.AffectedEntity)
                            .ToList();

                    // Update the Details collection to contain only distinct items
                    warning.Details = deDupedDetails;

                    // Recalculate the count
                    warning.Count = deDupedDetails.Count;
                });

            // The details and counts were rewritten in place above, so every later enumeration of
            // this deferred result sees the de-duplicated values.
            return sortedFromHighestToLowSeverity;
        }

        /// <summary>
        /// The name is Warnings_&lt;category&gt;_&lt;UTC time to the minute&gt;.json, relative to
        /// the current directory, so a second save for the same category within the same minute
        /// reuses the name and FileMode.Create overwrites that file.
        /// </summary>
        private void GenerateWarningsFile(string adapterName)
        {
            _warningsFileName = "Warnings" + "_" + adapterName + "_" + DateTime.UtcNow.ToString("yyyy_MM_dd_HH_mm", CultureInfo.InvariantCulture) + ".json";

            // Compact output, with null properties left out.
            var serializer = new JsonSerializer
            {
                Formatting = Formatting.None,
                NullValueHandling = NullValueHandling.Ignore,
            };

            using (var stream = new FileStream(WarningsFileName, FileMode.Create, FileAccess.Write, FileShare.None, BUFFER_SIZE))
            {
                // UTF8Encoding(false) writes no byte order mark.
                using (var streamWriter = new StreamWriter(stream, new UTF8Encoding(false)))
                {
                    using (var jsonWriter = new JsonTextWriter(streamWriter))
                    {
                        // Enumerating Warnings runs the deferred ordering again over the already
                        // de-duplicated warnings.
                        serializer.Serialize(jsonWriter, Warnings);
                        jsonWriter.Flush();
                    }
                }
            }
        }

        private async Task AddFilesToConsumer(CancellationToken cancellationToken)
        {
            // The file goes back in through Add as a LocalFile entry typed by its extension, so it
            // passes through this consumer's callbacks and reaches every chained consumer like any
            // other entry.
            var warningFile = new LocalFile(null, WarningsFileName, EntryDataTypes.FromExtension(WarningsFileName));
            warningFile.Attributes["Source"] = WarningsFileName;
            await this.Add(entry: warningFile, cancellationToken: cancellationToken);
        }
        
        #region PrivateFieldSection
        /// <summary>
        /// Chained consumers in registration order; Add passes every entry to all of them.
        /// </summary>
        private readonly List<IManifestConsumer> _manifestConsumers = new List<IManifestConsumer>();
        //Async Support for Init Consumer
        private readonly SemaphoreSlim _initSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Read and written only while _initSemaphore is held.
        /// </summary>
        private bool _initializationComplete;

        private const int KB = 1024;
        /// <summary>
        /// 65536-byte buffer for the warnings file stream.
        /// </summary>
        private const int BUFFER_SIZE = 64 * KB;
        #endregion PrivateFieldSection


    }
}
