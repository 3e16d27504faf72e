/*
 * Base class for asset adaptors: it holds the asset type, the session and an Information object,
 * offers helpers that build manifest entries, and dispatches gather and query requests to
 * GatherAsync and QueryAsync overloads that subclasses declare. Dispatch looks up the asset type's
 * contract schema by name or by options type, then finds the overload by reflection on the runtime
 * type and awaits its Task through dynamic. Gather runs a subclass gather into a private stub
 * consumer and returns the collected entries as a completed BlockingCollection; GatherAsync<T>
 * either calls an overload directly or goes back through Gather. Initialize runs the
 * InitializationCallback hook once, behind a semaphore, and merges its result into Information.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Collector.Common.Helper;
using Collector.Common.Interfaces;
using Collector.Common.Progress;
using Collector.Common.Trace;
using Collector.Next.Common;
using Collector.Next.Exceptions;
using Collector.Next.Interfaces;
using Collector.Next.Manifest;
using Collector.Next.ManifestConsumer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Collector.Next.AssetType {
    /// <summary>
    /// Subclasses supply behaviour by overriding InitializationCallback and by declaring public
    /// GatherAsync or QueryAsync overloads whose parameter types match the options classes in the
    /// contract schema.
    /// </summary>
    public abstract class AssetAdaptorBase : RuntimeObjectBase,
                                             IAssetAdaptor {

        /// <summary>
        /// Read and written only while _initSemaphore is held. It is set only after
        /// InitializationCallback returns without throwing, so a failed initialization is tried
        /// again on the next Initialize call.
        /// </summary>
        private bool _initializationComplete;

        // used to make this async safe
        private readonly SemaphoreSlim _initSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// The base call runs before the null check, so it uses assetType?.Name to avoid a
        /// NullReferenceException there; Enforce.NotNull then rejects the null. A null
        /// configuration becomes an empty JObject.
        /// </summary>
        protected AssetAdaptorBase(IAssetTypeInformation assetType, JObject configuration)
            : base("AssetAdaptor", assetType?.Name) {
            Enforce.NotNull(assetType, nameof(assetType));

            AssetType = assetType;
            Config = configuration ?? new JObject();
            // InstanceId and CreationTimestamp are read here, so the base constructor has already
            // set them when these fields are taken.
            Information = new JObject {
                ["InstanceId"] = InstanceId,
                ["AssetTypeId"] = AssetType?.Id,
                ["AssetTypeName"] = AssetType?.Name,
                ["InstanceSessionId"] = Session?.InstanceId,
                ["InstanceCreationTimestamp"] = CreationTimestamp
            };
            Trace = new ContextLogger(assetType?.Session?.Log, InstanceId);
            Trace.Debug("Asset Type Adaptor Created.");
        }

        public IAssetTypeInformation AssetType {
            get;
        }

        /// <summary>
        /// Not stored: each read goes through AssetType, so it reflects whatever session the asset
        /// type currently holds.
        /// </summary>
        public ICollectorSessionInformation Session => AssetType?.Session;

        private JObject Config {
            get;
        }

        /// <summary>
        /// The same instance for the adaptor's lifetime; Initialize merges into it, so a reference
        /// taken earlier also sees the properties added later.
        /// </summary>
        public JObject Information {
            get;
        }
        
        public ITrace Trace {
            get;
        }

        /// <summary>
        /// When non-empty it is copied onto each entry that MakeManifestEntry creates. Changing it
        /// affects only entries created after the change.
        /// </summary>
        protected string TargetFolder {
            get;
            set;
        }

        /// <summary>
        /// Wraps a failure as a CollectionError so it can be passed along with ordinary manifest
        /// entries, with this adaptor as its source.
        /// </summary>
        protected IManifestEntry MakeManifestEntryError(string message, Exception innerException) {
            return new CollectionError(this, message, innerException);
        }

        protected IManifestEntry MakeManifestEntry<T>(string entryName, IEntryDataType fileType)
            where T : ManifestEntryBase {
            // The generic constraint does not check constructors, so T needs a public constructor
            // taking (adaptor, name, data type); otherwise Activator fails at run time. If
            // TargetFolder is set, the entry must also implement IManifestEntryInformation for the
            // cast below.
            IManifestEntry e = (IManifestEntry)System.Activator.CreateInstance(typeof(T), this, entryName, fileType);
            if (!string.IsNullOrEmpty(TargetFolder)) {
                ((IManifestEntryInformation)e).TargetFolder = TargetFolder;
            }
            return e;
        }

        protected async Task<IManifestEntry> MakeManifestEntry<T>(string entryName, IEntryDataType fileType,
                                                                  string textPayload)
            where T : ManifestEntryBase {
            // A null payload gives an entry with no content instead of an entry with empty
            // content.
            var entry = MakeManifestEntry<T>(entryName, fileType);
            if (textPayload != null) {
                await entry.AddContent(textPayload);
            }
            return entry;
        }

        protected async Task<IManifestEntry> MakeManifestEntry<T>(string entryName, IEntryDataType fileType,
                                                                  byte[] binaryPayload)
            where T : ManifestEntryBase {
            var entry = MakeManifestEntry<T>(entryName, fileType);
            if (binaryPayload != null) {
                await entry.AddContent(binaryPayload);
            }
            return entry;
        }

        protected async Task<IManifestEntry> MakeManifestEntry<T>(string entryName, IEntryDataType fileType,
                                                                  System.IO.Stream streamPayload)
            where T : ManifestEntryBase {
            var entry = MakeManifestEntry<T>(entryName, fileType);
            if (streamPayload != null) {
                await entry.AddContent(streamPayload);
            }
            return entry;
        }


        /// <summary>
        /// The convenience overloads choose the entry data type from the payload type: Text for
        /// string, Binary for byte[], Json for JToken, Xml for XElement.
        /// </summary>
        protected Task<IManifestEntry> MakeManifestEntry<T>(string entryName, string textPayload)
            where T : ManifestEntryBase {
            return MakeManifestEntry<T>(entryName, EntryDataTypes.Text, textPayload);
        }

        protected Task<IManifestEntry> MakeManifestEntry<T>(string entryName, byte[] binaryPayload)
            where T : ManifestEntryBase {
            return MakeManifestEntry<T>(entryName, EntryDataTypes.Binary, binaryPayload);
        }

        protected Task<IManifestEntry> MakeManifestEntry<T>(string entryName, JToken jsonPayload)
            where T : ManifestEntryBase {
            // The token is turned to text with ToString, which Newtonsoft writes as indented JSON.
            // The token must therefore be non-null here, unlike the string and byte[] overloads,
            // which skip a null payload.
            return MakeManifestEntry<T>(entryName, EntryDataTypes.Json, jsonPayload.ToString());
        }

        protected Task<IManifestEntry> MakeManifestEntry<T>(string entryName, XElement xmlPayload)
            where T : ManifestEntryBase {
            return MakeManifestEntry<T>(entryName, EntryDataTypes.Xml, xmlPayload.ToString());
        }

        public virtual async Task<BlockingCollection<IManifestEntry>> Gather(string collectionType,
                                                                             JObject gatheringOptions,
                                                                             IProgress<double> progress,
                                                                             CancellationToken cancellationToken) {
            // The collection type is compared exactly with ==, so case matters; if the schema has
            // duplicate names, the first match wins.
            var t = AssetType?.ContractSchema?.GatherTypes?.FirstOrDefault(r => r.GatherType == collectionType);
            if (t == null) {
                throw new MatchNotFoundException(collectionType);
            }
            // Exact-signature lookup on the runtime type: three parameters when the schema entry
            // has no options class, otherwise the options class followed by the same three. The
            // base class declares the three-parameter GatherAsync, so without an options class
            // that lookup finds at least the base method.
            MethodInfo gatherMethod = t.OptionsClass is null ?
                        GetType()?.GetMethod("GatherAsync", new[] { typeof(IManifestConsumer), typeof(IProgress<IProgressDetails>), typeof(CancellationToken) })
                        : GetType().GetMethod("GatherAsync", new[] { t.OptionsClass, typeof(IManifestConsumer), typeof(IProgress<IProgressDetails>), typeof(CancellationToken) });
            if (gatherMethod == null) {
                throw new InvalidOperationException($"No method matching schema for collection type {collectionType}");
            }

            // The stub only collects entries in memory. Its Manifest.Entries are read after the
            // gather task has finished.
            ConsumerStub consumer = new ConsumerStub(Session);

            // One step is given to the gather, and the adaptor reports its IProgressDetails
            // progress through NextStepProgress.
            StepProgressHandlerDouble progressHandler = new StepProgressHandlerDouble(progress, 1, Trace);

            try {
                if (t.OptionsClass is null) {
                    // Invoke returns the Task, and await (dynamic) waits on it. A throw before the
                    // Task is returned comes out as TargetInvocationException; a faulted Task
                    // rethrows its own exception from the await.
                    await (dynamic)gatherMethod.Invoke(this, new object[] { consumer, progressHandler.NextStepProgress(), cancellationToken });
                }
                else {
                    // The options JSON is read with converters for IP addresses and secure
                    // strings, so options classes can have members of those types. If
                    // gatheringOptions is null, the method receives null options.
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.Converters.Add(new IpAddressConverter());
                    serializer.Converters.Add(new SecureStringConverter());
                    await (dynamic)gatherMethod.Invoke(this, new object[] { gatheringOptions?.ToObject(t.OptionsClass, serializer), consumer, progressHandler.NextStepProgress(), cancellationToken });
                }
            }
            catch (TargetInvocationException e) {
                Trace.Error($"Gather {t.GatherType} failed.", e.InnerException ?? e);
                throw e.InnerException ?? e;
            }
            catch (AggregateException e) {
                Trace.Error($"Gather {t.GatherType} failed.", e.InnerException ?? e);
                throw e.InnerException ?? e;
            }
            catch (OperationCanceledException e) {
                if (cancellationToken.IsCancellationRequested) {
                    Trace.Info("Operation Cancelled as requested.");
                    throw;
                }
                Trace.Error($"Gather {t.GatherType} was unexpectedly cancelled.", e);
                throw new InvalidOperationException("Operation Cancelled", e);
            }

            // Marked complete after the copy, so a consumer that enumerates with
            // GetConsumingEnumerable ends after the last entry instead of blocking.
            var result = new BlockingCollection<IManifestEntry>();
            foreach (var e in consumer.Manifest.Entries) {
                result.Add(e as IManifestEntry);
            }
            result.CompleteAdding();
            return result;
        }

        /// <summary>
        /// Default no-options gather. Subclasses that declare a gather type without options
        /// override it; the base version throws NotImplementedException.
        /// </summary>
        public virtual Task GatherAsync(IManifestConsumer consumer,
                                        IProgress<IProgressDetails> progress,
                                        CancellationToken cancellationToken) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Matching uses the static type TGatherOptions and exact equality, not the runtime type or
        /// inheritance. Example: with schema entries A (options Foo) and B (no options), Foo
        /// options or a null Foo give A, a null Bar gives B, and a non-null Bar throws
        /// MatchNotFoundException. If the schema has no gather types, null options return null,
        /// which means the default gather.
        /// </summary>
        private IAssetTypeGatherSchema MatchOptionsType<TGatherOptions>(TGatherOptions options) {
            if (!(AssetType.ContractSchema?.GatherTypes?.Any() ?? false)) {
                if (options == null) {
                    return null;
                }
                throw new MatchNotFoundException("No gather options type defined");
            }

            var result = AssetType.ContractSchema.GatherTypes.Where(r => r.OptionsClass == typeof(TGatherOptions)).ToArray();
            // Falls back to the option-less entries only when no options were passed and no entry
            // takes this type.
            if (options == null && !result.Any()) {
                // Default Gather with no options
                result = AssetType.ContractSchema.GatherTypes.Where(r => r.OptionsClass is null).ToArray();
            }

            if (!result.Any()) {
                throw new MatchNotFoundException("No gather defined for options of type " + typeof(TGatherOptions).Name);
            }
            // More than one match is rejected instead of picking one; the message names the first
            // and last candidates.
            if (result.Count() > 1) {
                throw new AmbiguousMatchException("Ambiguous match defined for options of type " + typeof(TGatherOptions).Name + ". At Least " + result.First().GatherType + " and " + result.Last().GatherType + " accept this type of options.");
            }

            return result.Single();
        }

        public async Task GatherAsync<TGatherOptions>(TGatherOptions options,
                                                      IManifestConsumer consumer,
                                                      IProgress<IProgressDetails> progress,
                                                      CancellationToken cancellationToken)
            where TGatherOptions
            : class, new() {
            // Null only when the schema has no gather types and the options were null; the lookup
            // below then looks for the no-options overload.
            var matchingGatherType = MatchOptionsType(options);

            Trace.Info($"Gathering {matchingGatherType?.GatherType}...");

            DateTime start = DateTime.UtcNow;

            MethodInfo gatherMethod = matchingGatherType is null ?
                        GetType()?.GetMethod("GatherAsync", new[] { typeof(IManifestConsumer), typeof(IProgress<IProgressDetails>), typeof(CancellationToken) })
                        : GetType().GetMethod("GatherAsync", new[] { typeof(TGatherOptions), typeof(IManifestConsumer), typeof(IProgress<IProgressDetails>), typeof(CancellationToken) });


            try {
                // Direct route: the matched overload receives the caller's consumer and progress
                // as given.
                if (gatherMethod is not null) {
                    if (matchingGatherType is null) {
                        await (dynamic)gatherMethod.Invoke(this, new object[] { consumer, progress, cancellationToken });
                    }
                    else {
                        await (dynamic)gatherMethod.Invoke(this, new object[] { options, consumer, progress, cancellationToken });
                    }
                }
                else {
                    StepProgressHandler progressHandler = new StepProgressHandler(progress, 1, Trace);
                    var subConsumer = consumer;
                    // Fallback route: the options are serialized here with the default JSON
                    // serializer and read back in Gather with its converters; the entries that
                    // Gather returns are then added to the caller's consumer. Null options become
                    // an empty JObject.
                    var innerGather = await Gather(matchingGatherType?.GatherType, options == null ? new JObject() : JObject.FromObject(options), progressHandler.NextStepProgressDouble(), cancellationToken);
                    await subConsumer.Add(innerGather, cancellationToken);
                    subConsumer = null;
                    // Completed only after the consumer has accepted the entries.
                    progressHandler.Complete();
                }
            }
            catch (TargetInvocationException e) {
                Trace.Error($"Gather {matchingGatherType?.GatherType ?? string.Empty} failed.", e.InnerException ?? e);
                throw e.InnerException ?? e;
            }
            catch (AggregateException e) {
                Trace.Error($"Gather {matchingGatherType?.GatherType ?? string.Empty} failed.", e.InnerException ?? e);
                throw e.InnerException ?? e;
            }
            catch (OperationCanceledException e) {
                if (cancellationToken.IsCancellationRequested) {
                    Trace.Info("Operation Cancelled as requested.");
                    throw;
                }
                Trace.Error($"Gather {matchingGatherType?.GatherType} was unexpectedly cancelled.", e);
                throw new InvalidOperationException("Operation Cancelled", e);
            }
            // Reached only on success; a failed or cancelled gather logs no duration.
            Trace.Info($"{matchingGatherType?.GatherType ?? ""} gather complete. Duration: {DateTime.UtcNow - start}");
        }

        public async Task<JObject> Query(string queryType,
                                         JObject queryOptions,
                                         IProgress<double> progress,
                                         CancellationToken cancellationToken) {
            // Unknown query names throw NotImplementedException here, where Gather throws
            // MatchNotFoundException.
            var matchingQuery = AssetType?.ContractSchema?.QueryTypes?.FirstOrDefault(q => q.QueryType == queryType);
            if (matchingQuery == null) {
                throw new NotImplementedException(queryType);
            }
            StepProgressHandlerDouble progressHandler = new StepProgressHandlerDouble(progress, 1, Trace);

            // Same exact-signature lookup as Gather, but without the consumer parameter.
            MethodInfo queryMethod = matchingQuery.OptionsClass is null ?
                GetType()?.GetMethod("QueryAsync", new[] { typeof(IProgress<IProgressDetails>), typeof(CancellationToken) })
                : GetType().GetMethod("QueryAsync", new[] { matchingQuery.OptionsClass, typeof(IProgress<IProgressDetails>), typeof(CancellationToken) });
            if (queryMethod == null) {
                throw new NotImplementedException($"No Query {queryType} matching options of type {matchingQuery.OptionsClass?.Name ?? "null"}");
            }

            try {
                // The awaited result must serialize to a JSON object for FromObject. The options
                // are read with the default serializer, without the IP and secure-string
                // converters that Gather uses, and queryOptions must be non-null when the query
                // declares an options class.
                JObject result = matchingQuery.OptionsClass is null ?
                    JObject.FromObject(await (dynamic)queryMethod.Invoke(this, new object[] { progressHandler.NextStepProgress(), cancellationToken })) :
                    JObject.FromObject(await (dynamic)queryMethod.Invoke(this,
                        new object[] { queryOptions.ToObject(matchingQuery.OptionsClass), progressHandler.NextStepProgress(), cancellationToken }));
                return result;
            }
            catch (TargetInvocationException e) {
                Trace.Error($"Query {matchingQuery.QueryType} invoke failed.", e.InnerException ?? e);
                throw e.InnerException ?? e;
            }
            catch (AggregateException e) {
                Trace.Error($"Query {matchingQuery.QueryType} failed.", e.InnerException ?? e);
                throw e.InnerException ?? e;
            }
            catch (OperationCanceledException e) {
                if (cancellationToken.IsCancellationRequested) {
                    Trace.Info("Operation Cancelled as requested.");
                    throw;
                }
                Trace.Error($"Gather {matchingQuery.QueryType} was unexpectedly cancelled.", e);
                throw new InvalidOperationException("Operation Cancelled", e);
            }
        }

        /// <summary>
        /// Ignores the contract schema and resolves only by signature. The awaited value is
        /// converted to T at run time and fails there if it cannot be converted.
        /// </summary>
        public async Task<T> QueryAsync<T>(IProgress<IProgressDetails> progress, CancellationToken cancellationToken) {
            MethodInfo queryMethod = GetType()?.GetMethod("QueryAsync", new[] { typeof(IProgress<IProgressDetails>), typeof(CancellationToken) });
            if (queryMethod == null) {
                throw new NotImplementedException("No Query defined with no options.");
            }

            try {
                T result = (T)await (dynamic)queryMethod.Invoke(this, new object[] { progress, cancellationToken });
                return result;
            }
            catch (TargetInvocationException e) {
                Trace.Error("Query invoke with no options failed.", e.InnerException ?? e);
                throw e.InnerException ?? e;
            }
            catch (AggregateException e) {
                Trace.Error("Query with no options failed.", e.InnerException ?? e);
                throw e.InnerException ?? e;
            }
            catch (OperationCanceledException e) {
                if (cancellationToken.IsCancellationRequested) {
                    Trace.Info("Operation Cancelled as requested.");
                    throw;
                }
                Trace.Error($"Query with no options was unexpectedly cancelled.", e);
                throw new InvalidOperationException("Operation Cancelled", e);
            }
        }

        public async Task<T> QueryAsync<T>(object queryOptions, IProgress<IProgressDetails> progress, CancellationToken cancellationToken) {
            // A schema entry must match both the exact runtime type of the options and a
            // ResultClass equal to T; null options accept any options class whose result is T, and
            // the first such entry is used.
            var matchingQuery = AssetType?.ContractSchema?.QueryTypes?.FirstOrDefault(q => (queryOptions == null || q.OptionsClass == queryOptions.GetType()) && q.ResultClass == typeof(T));

            // With no schema match, the lookup falls back to the runtime type of the options.
            // Example: no entry and options of type Foo give a lookup of QueryAsync(Foo, progress,
            // token). Null options therefore work only when a schema entry matches T.
            MethodInfo queryMethod = matchingQuery is not null && matchingQuery.OptionsClass is null ?
                GetType()?.GetMethod("QueryAsync", new[] { typeof(IProgress<IProgressDetails>), typeof(CancellationToken) })
                : GetType().GetMethod("QueryAsync", new[] { matchingQuery?.OptionsClass ?? queryOptions.GetType(), typeof(IProgress<IProgressDetails>), typeof(CancellationToken) });
            if (queryMethod == null) {
                throw new NotImplementedException($"No Query matching options of type {queryOptions.GetType().Name}");
            }
            // The overload must return exactly Task<T>; a Task of a derived or related type is
            // rejected.
            if (queryMethod.ReturnType != typeof(Task<T>)) {
                throw new NotImplementedException($"No Query matching return type {typeof(T).Name}");
            }
            try {
                T result;
                if (matchingQuery is not null && matchingQuery.OptionsClass is null) {
                    result = (T)await (dynamic)queryMethod.Invoke(this, new object[] { progress, cancellationToken });
                }
                else {
                    // Type inference makes this an object[], so the options are passed as they
                    // are, including null.
                    result = (T)await (dynamic)queryMethod.Invoke(this, new[] { queryOptions, progress, cancellationToken });
                }
                return result;
            }
            catch (TargetInvocationException e) {
                Trace.Error($"Query {matchingQuery?.QueryType ?? "unknown"} invoke failed.", e.InnerException ?? e);
                throw e.InnerException ?? e;
            }
            catch (AggregateException e) {
                Trace.Error($"Query {matchingQuery?.QueryType ?? "unknown"} failed.", e.InnerException ?? e);
                throw e.InnerException ?? e;
            }
            catch (OperationCanceledException e) {
                if (cancellationToken.IsCancellationRequested) {
                    Trace.Info("Operation Cancelled as requested.");
                    throw;
                }
                Trace.Error($"Query {matchingQuery?.QueryType ?? "unknown"} was unexpectedly cancelled.", e);
                throw new InvalidOperationException("Operation Cancelled", e);
            }
        }

        /// <summary>
        /// Default hook: reports completion and returns Information itself. Subclasses override it
        /// to do their setup and return extra properties for Initialize to merge.
        /// </summary>
        protected virtual Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken) {
            progress?.Report(new ProgressDetails(100));
            return Task.FromResult(Information);
        }



        public async Task<JObject> Initialize(IProgress<IProgressDetails> progress, CancellationToken cancellationToken) {
            // Concurrent callers queue here, and only the first runs the callback. If cancellation
            // happens while waiting, it throws before the try, so no Release is made for a wait
            // that was never granted.
            await _initSemaphore.WaitAsync(cancellationToken);
            try {
                if (!_initializationComplete) {
                    JObject info = await InitializationCallback(progress, cancellationToken);
                    if (info != null) {
                        // Merge adds the returned properties to Information and overwrites
                        // existing ones; a null result leaves Information unchanged.
                        Information.Merge(info);
                    }
                    _initializationComplete = true;
                }
                return Information;
            }
            finally {
                _initSemaphore.Release();
            }
        }

        /// <summary>
        /// Minimal consumer type that lets the stub be built; its accessibility is Disabled, and
        /// MakeAsync ignores the config and returns a new stub on the same session.
        /// </summary>
        private class ConsumerStubType : ManifestConsumerTypeBase {
            public ConsumerStubType(ICollectorSessionInformation collectorSession) : base(collectorSession, "stub", "stub", "stub", null,
                ManifestConsumerTypeAccessibility.Disabled, new ManifestConsumerTypeSchema()) { }

            public override Task<IManifestConsumer> MakeAsync<TConfig>(TConfig config, IProgress<IProgressDetails> progress, CancellationToken cancellationToken) {
                return Task.FromResult((IManifestConsumer)new ConsumerStub(Session));
            }
        }

        /// <summary>
        /// Adds nothing to ManifestConsumerBase; Gather uses it only as an in-memory holder whose
        /// manifest collects a subclass's entries.
        /// </summary>
        [AdaptorConfig("STUB", "Stub", "Helper to carry Manifest Entries", AdaptorFlag.DoNotRegister, null, "{}")]
        private class ConsumerStub : ManifestConsumerBase {
            public ConsumerStub(ICollectorSessionInformation collectorSession) : base(new ConsumerStubType(collectorSession) , null) { }
        }
    }

}
