/*
 * Provides the abstract base for asset adaptors. It routes gather and query requests, by
 * reflection, to `GatherAsync` and `QueryAsync` overloads that the concrete subclass declares,
 * choosing each one through the asset type's contract schema. `Gather` looks up a schema by name
 * and converts JSON options to the schema's options class. It then invokes the matching overload
 * with a private stub consumer and returns the collected entries as a completed collection. The
 * typed `GatherAsync` works the other way: it matches a schema by options type, calls a direct
 * overload if one exists, and otherwise goes through `Gather` and forwards the entries.
 * `Initialize` merges subclass-supplied fields into `Information` under a semaphore, `AddWarning`
 * aggregates repeated warnings, and the `MakeManifestEntry` helpers build entries stamped with
 * `TargetFolder`.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Exceptions;
using GartaTro.Collector.Next.Interfaces;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.IO;

using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Progress;

using GartaTro.Collector.Next.Manifest;

using GartaTro.Collector.Next.ManifestConsumer;


namespace GartaTro.Collector.Next.AssetType
{
    public abstract class AssetAdaptorBase : RuntimeObjectBase, IAssetAdaptor, IAssetAdaptorInformation
    {
        // ReSharper disable once UnusedMember.Local
        protected AssetAdaptorBase(IAssetTypeInformation assetType, object a = null) : base("AssetAdaptor", assetType?.Name)
        {
            // The base constructor call runs before this body, which is why it uses
            // `assetType?.Name`: a null asset type reaches this explicit check instead of failing
            // earlier.
            Enforce.NotNull(assetType, nameof(assetType));
            AssetType = assetType;


            // `Session` reads through `AssetType`, so `AssetType` must be assigned before this
            // object is built or `InstanceSessionId` would be null. The identity values come from
            // inherited members.
            Information = new JObject
            {
                ["InstanceUuid"] = Uuid,
                ["InstanceId"]   = InstanceId,
                ["InstanceSequenceId"] = SequenceId,
                ["AssetTypeId"]  = AssetType?.Id,
                ["AssetTypeName"] = AssetType?.Name,
                ["InstanceSessionId"] = Session?.InstanceId,
                ["InstanceCreationTimestamp"] = CreationTimestamp
            };

            Trace = new ContextLogger(assetType?.Session?.Log, InstanceId);
            Trace.Debug("Asset Type Adaptor Created.");
        }

        public IAssetTypeInformation AssetType { get; }
        /// <summary>
        /// Virtual so a subclass can report a different id. `Initialize` writes it as
        /// `DeclaredAssetType`, and `AddWarning` uses it as the telemetry key.
        /// </summary>
        public virtual string AssetTypeId => AssetType?.Id;
        public ICollectorSessionInformation Session => AssetType?.Session;
        /// <summary>
        /// Read and written only inside `Initialize` while `_initSemaphore` is held.
        /// </summary>
        private bool _initializationComplete = false;

        // Warnings

        private readonly ConcurrentBag<AssetAdaptorCollectionWarning> _warnings = new ConcurrentBag<AssetAdaptorCollectionWarning>();
        /// <summary>
        /// The reference never changes, but `Initialize` mutates its content in place. Callers that
        /// hold the returned object therefore see later merges.
        /// </summary>
        public JObject Information { get; }
        public ITrace Trace { get; }

        /// <summary>
        /// Count 1 serializes `Initialize`, so concurrent callers cannot both run
        /// `InitializationCallback` before the flag is set.
        /// </summary>
        private readonly SemaphoreSlim _initSemaphore = new SemaphoreSlim(1, 1);




        /// <summary>
        /// Copied onto every entry built by `MakeManifestEntry`; null or empty leaves the entry's
        /// own folder untouched.
        /// </summary>
        protected string TargetFolder { get; set; }

        protected IManifestEntry MakeManifestEntryError(string message, Exception innerException)
        {
            // Wraps a failure as an `IManifestEntry`, so an error can be returned wherever a
            // manifest entry is expected.
            return new CollectionError(this, message, innerException);
        }
        protected IManifestEntry MakeManifestEntry<T>(string entryName, IEntryDataType fileType)
            where T : ManifestEntryBase
        {
            // The generic constraint cannot express constructor arguments. `T` must therefore have
            // a constructor accepting (adaptor, name, data type), or `Activator` throws at
            // runtime.
            var entry = (IManifestEntry)Activator.CreateInstance(typeof(T), this, entryName, fileType);
            if (!string.IsNullOrEmpty(TargetFolder))
            {
                entry.TargetFolder = TargetFolder;
            }
            return entry;
        }
        /// <summary>
        /// A null payload yields an entry with no content rather than an exception; the byte-array
        /// and stream overloads below behave the same way.
        /// </summary>
        protected async Task<IManifestEntry> MakeManifestEntry<T>(string entryName, IEntryDataType fileType, string textPayload)
            where T : ManifestEntryBase
        {
            var entry = MakeManifestEntry<T>(entryName, fileType);
            if (textPayload != null)
            {
                await entry.AddContent(textPayload);
            }
            return entry;
        }
        protected async Task<IManifestEntry> MakeManifestEntry<T>(string entryName, IEntryDataType fileType, byte[] binaryPayload)
            where T : ManifestEntryBase
        {
            var entry = MakeManifestEntry<T>(entryName, fileType);
            if (binaryPayload != null)
            {
                await entry.AddContent(binaryPayload);
            }
            return entry;
        }
        protected async Task<IManifestEntry> MakeManifestEntry<T>(string entryName, IEntryDataType fileType, Stream streamPayload)
            where T : ManifestEntryBase
        {
            var entry = MakeManifestEntry<T>(entryName, fileType);
            if (streamPayload != null)
            {
                await entry.AddContent(streamPayload);
            }
            return entry;
        }
        /// <summary>
        /// Fixes the data type to text; the byte-array overload below does the same for binary.
        /// </summary>
        protected Task<IManifestEntry> MakeManifestEntry<T>(string entryName, string textPayload)
            where T : ManifestEntryBase
        {
            return MakeManifestEntry<T>(entryName, EntryDataTypes.Text, textPayload);
        }
        protected Task<IManifestEntry> MakeManifestEntry<T>(string entryName, byte[] binaryPayload) 
            where T : ManifestEntryBase
        {
            return MakeManifestEntry<T>(entryName, EntryDataTypes.Binary, binaryPayload);
        }
        protected Task<IManifestEntry> MakeManifestEntry<T>(string entryName, JToken jsonPayload)
            where T : ManifestEntryBase
        {
            // `jsonPayload` must not be null, since `ToString` is called on it directly. The JSON
            // is written in Newtonsoft's default indented form.
            return MakeManifestEntry<T>(entryName, EntryDataTypes.Json, jsonPayload.ToString());
        }
        protected Task<IManifestEntry> MakeManifestEntry<T>(string entryName, XElement xmlPayload)
            where T : ManifestEntryBase
        {
            // `xmlPayload` must not be null; `XElement.ToString` produces the element's formatted
            // markup as the text payload.
            return MakeManifestEntry<T>(entryName, EntryDataTypes.Xml, 
                xmlPayload.ToString());
        }


        /// <summary>
        /// Schema names are compared with ordinary case-sensitive string equality, and the first
        /// match wins. An unknown collection type throws `MatchNotFoundException`.
        /// </summary>
        public virtual async Task<BlockingCollection<IManifestEntry>> Gather(string collectionType, JObject options, IProgress<double> progress,
            CancellationToken cancellationToken)
        {
            // Find Method with same signature
            var schema = AssetType?.ContractSchema?.GatherTypes?.FirstOrDefault(r => r.GatherType == collectionType);
            if (schema == null)
                throw new MatchNotFoundException(collectionType);

            // `GetType()` is the runtime subclass, so its public overloads are found. For a schema
            // without an options class, the base's own virtual parameterless `GatherAsync` always
            // matches, so the null check below can only fire for the options case.
            var method = (schema.OptionsClass == null) ?
                GetType().GetMethod("GatherAsync", new[] { typeof(IManifestConsumer), typeof(IProgress<IProgressDetails>), typeof(CancellationToken) })
                :
                GetType().GetMethod("GatherAsync", new[] { schema.OptionsClass, typeof(IManifestConsumer), typeof(IProgress<IProgressDetails>), typeof(CancellationToken) });

            if (method == null)
                throw new InvalidOperationException("No method matching schema for collection type " + collectionType);


            // Set up a ConsumerStub to receive what the gather adds
            var consumer = new ConsumerStub(Session);

            try
            {

                // A step count of 1 makes the whole gather the single step. `NextStepProgress`
                // adapts the caller's numeric progress to the details-based progress the overloads
                // take.
                var stepProgress = new StepProgressHandlerDouble(progress, 1, Trace);
                if (schema.OptionsClass == null)
                {
                    // `Invoke` returns the `Task` as `object`, and awaiting through `dynamic` lets
                    // any Task-returning overload be awaited. Exceptions thrown before the
                    // overload's first await arrive wrapped in `TargetInvocationException`.
                    await (dynamic)method.Invoke(this, new object[] { consumer, stepProgress.NextStepProgress(), cancellationToken });
                }
                else
                {
                    // The custom converters let IP address and secure string properties
                    // deserialize. Null options pass null to the overload rather than a default
                    // instance.
                    object parsedOptions = options?.ToObject(schema.OptionsClass, new JsonSerializer
                    {
                        Converters =
                        {
                            new IpAddressConverter(),
                            new SecureStringConverter()
                        }
                    });
                    await (dynamic) method.Invoke(this, new object[]
                    {
                        parsedOptions,
                        consumer,
                        stepProgress.NextStepProgress(),
                        cancellationToken
                    });
                }

            }
            catch (TargetInvocationException ex)
            {
                // Unwrapped so the caller sees the overload's own exception type instead of the
                // reflection wrapper.
                Trace.Error($"Gather {schema.GatherType} failed.", ex.InnerException ?? ex);
                throw ex.InnerException ?? ex;
            }
            catch (AggregateException ex)
            {
                Trace.Error($"Gather {schema.GatherType} failed.", (ex).InnerException ?? ex);
                throw (ex).InnerException ?? ex;
            }
            catch (OperationCanceledException ex)
            {
                // Only a cancellation of this call's own token is rethrown as cancellation. Any
                // other cancellation becomes `InvalidOperationException`, so the caller cannot
                // mistake it for its own request.
                if (cancellationToken.IsCancellationRequested)
                {
                    Trace.Info("Operation Cancelled as requested.");
                    throw;
                }
                Trace.Error($"Gather {schema.GatherType} was unexpectedly cancelled.", ex);
                throw new InvalidOperationException("Operation Cancelled", ex);
            }

            // Pull Bag
            var results = new BlockingCollection<IManifestEntry>();
            // All entries are copied, and then `CompleteAdding` is called. A consumer iterating
            // with `GetConsumingEnumerable` therefore ends after the last entry instead of
            // blocking.
            foreach (var entry in consumer.Manifest.Entries)
            {
                results.Add(entry as IManifestEntry);
            }
            results.CompleteAdding();
            return results;
        }
        /// <summary>
        /// Matches by exact runtime type, so a subclass of an options class does not match. For
        /// example, with schemas A (`FooOptions`) and B (no options class), `new FooOptions()`
        /// selects A and null selects B. Two schemas with `FooOptions` throw
        /// `AmbiguousMatchException` naming the first and last.
        /// </summary>
        private IAssetTypeGatherSchema MatchOptionsType<TGatherOptions>(TGatherOptions options)
        {
            // When the contract defines no gather types, null options return a null schema and any
            // non-null options throw.
            if (AssetType.ContractSchema?.GatherTypes?.Any() != true)
            {
                if(options == null)
                    return null;
                throw new MatchNotFoundException("No gather options type defined");
            }
            var matches = AssetType.ContractSchema.GatherTypes
                .Where(r => r.OptionsClass == options?.GetType())
                .ToArray();
            if (options == null && !matches.Any())
            {
                matches = AssetType.ContractSchema.GatherTypes
                .Where(r => r.OptionsClass == null)
                .ToArray();
            }

            if(!matches.Any())
                throw new MatchNotFoundException($"No gather defined for options of type {options?.GetType().Name??"null"}");

            if (matches.Count() > 1)
            {
                throw new AmbiguousMatchException($"Ambiguous match defined for options of type {options?.GetType().Name??"null"}. At Least {matches.First().GatherType} and {matches.Last().GatherType} accept this type of options.");
            }

            // `Single` cannot throw here because the checks above leave exactly one match.
            return matches.Single();
        }

        /// <summary>
        /// `Gather`'s reflection lookup finds this method for every schema without an options
        /// class. A subclass must override it to support such a gather, or the call ends in
        /// `NotImplementedException`.
        /// </summary>
        public virtual Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Typed entry point. The schema check runs first, so unmatched or ambiguous options fail
        /// before any overload is looked up or invoked.
        /// </summary>
        public async Task GatherAsync<TGatherOptions>(TGatherOptions options, IManifestConsumer consumer, IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
            where TGatherOptions : class, new()
        {
            // Null options select the parameterless overload below, whether the schema is null (no
            // gather types are defined) or the gather type that takes no options.
            var schema = MatchOptionsType(options);

            Trace.Info($"Gathering {schema?.GatherType}...");

            var startTime = DateTime.UtcNow;


            // The lookup uses the options' runtime type, so an overload declared for a base class
            // of the options is not found here and the fallback path is taken instead.
            var method = (options == null) ?
                GetType().GetMethod("GatherAsync", new[] { typeof(IManifestConsumer), typeof(IProgress<IProgressDetails>), typeof(CancellationToken) }) 
                : 
                GetType().GetMethod("GatherAsync", new[] { options.GetType(), typeof(IManifestConsumer), typeof(IProgress<IProgressDetails>), typeof(CancellationToken) });

            try
            {
                if (method != null)
                {
                    if (options == null)
                    {
                        await (dynamic) method.Invoke(this, new object[] {consumer, progress, cancellationToken});
                    }
                    else
                    {
                        await (dynamic)method.Invoke(this, new object[] { options, consumer, progress, cancellationToken });
                    }
                }
                else
                {
                    // Wraps the caller's details-based progress; `NextStepProgressDouble` supplies
                    // the numeric progress that `Gather` expects.
                    var stepProgress = new StepProgressHandler(progress, 1, Trace);
                    // Fallback: the typed options are serialized to JSON, and `Gather`
                    // deserializes them into the schema's options class by name. The collected
                    // entries are then forwarded to the caller's consumer.
                    var results = await Gather(schema?.GatherType, options == null ? new JObject() : JObject.FromObject(options), stepProgress.NextStepProgressDouble(), cancellationToken);
                    await consumer.Add(results, cancellationToken);
                    stepProgress.Complete();
                }
            }
            catch (TargetInvocationException ex)
            {
                Trace.Error($"Gather {schema?.GatherType??String.Empty} failed.", ex.InnerException ?? ex);
                throw ex.InnerException ?? ex;
            }
            catch (AggregateException ex)
            {
                Trace.Error($"Gather {schema?.GatherType??String.Empty} failed.", (ex).InnerException ?? ex);
                throw (ex).InnerException ?? ex;
            }
            catch (OperationCanceledException ex)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    Trace.Info("Operation Cancelled as requested.");
                    throw;
                }
                Trace.Error($"Gather {schema?.GatherType} was unexpectedly cancelled.", ex);
                throw new InvalidOperationException("Operation Cancelled", ex);
            }

            // Reached only on success, so the logged duration covers completed gathers only.
            Trace.Info($"{(schema?.GatherType??"")} gather complete. Duration: {DateTime.UtcNow - startTime}");
        }

        /// <summary>
        /// Disabled accessibility keeps this type from being offered as a real consumer;
        /// `MakeAsync` just produces another stub for the same session.
        /// </summary>
        private sealed class ConsumerStubType : ManifestConsumerTypeBase
        {
            public ConsumerStubType(ICollectorSessionInformation collectorSession) : base(collectorSession, "stub", "stub", "stub", null, ManifestConsumerTypeAccessibility.Disabled,
                new ManifestConsumerTypeSchema())
            {
            }

            public override Task<IManifestConsumer> MakeAsync<TConfig>(TConfig config, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
            {
                return Task.FromResult<IManifestConsumer>(new ConsumerStub(Session));
            }
        }

        /// <summary>
        /// The DoNotRegister flag keeps this helper out of adaptor registration; it exists only to
        /// carry entries from an overload back to `Gather`.
        /// </summary>
        [AdaptorConfig("STUB", "Stub", "Helper to carry Manifest Entries", flags: AdaptorFlag.DoNotRegister)]
        private sealed class ConsumerStub : ManifestConsumerBase
        {
            public ConsumerStub(ICollectorSessionInformation collectorSession) : base(new ConsumerStubType(collectorSession), null)
            {
            }
        }
        /// <summary>
        /// An unknown query type throws `NotImplementedException`, not `MatchNotFoundException` as
        /// `Gather` does. The overload's result goes through `JObject.FromObject`, so it must
        /// serialize to a JSON object; an array or primitive result throws.
        /// </summary>
        public async Task<JObject> Query(string queryType, JObject queryOptions, IProgress<double> progress, CancellationToken cancellationToken)
        {
            var schema = AssetType?.ContractSchema?.QueryTypes?.FirstOrDefault(q => q.QueryType == queryType);
            if (schema == null)
                throw new NotImplementedException(queryType);

            var stepProgress = new StepProgressHandlerDouble(progress, 1, Trace);
            var method =  ( schema.OptionsClass == null) ?
                    GetType().GetMethod("QueryAsync", new[] {  typeof(IProgress<IProgressDetails>), typeof(CancellationToken) })
                :
                    GetType().GetMethod("QueryAsync", new[] { schema.OptionsClass, typeof(IProgress<IProgressDetails>), typeof(CancellationToken) });

            if (method == null)
                throw new NotImplementedException($"No Query {queryType} matching options of type {schema.OptionsClass?.Name??"null"}");

            try
            {
                if (schema.OptionsClass == null)
                {
                    return JObject.FromObject(await ((dynamic) method.Invoke(this, new object[] { stepProgress.NextStepProgress(), cancellationToken })));
                }
                // `queryOptions` must be non-null when the schema declares an options class,
                // because `ToObject` is called on it directly.
                var resultObject = await ((dynamic)method.Invoke(this, new object[] { queryOptions.ToObject(schema.OptionsClass), stepProgress.NextStepProgress(), cancellationToken }));
                return JObject.FromObject(resultObject);
            }
            catch (TargetInvocationException ex)
            {
                Trace.Error($"Query {schema.QueryType} invoke failed.", ex.InnerException ?? ex);
                throw ex.InnerException ?? ex;
            }
            catch (AggregateException ex)
            {
                Trace.Error($"Query {schema.QueryType} failed.", (ex).InnerException ?? ex);
                throw (ex).InnerException ?? ex;
            }
            catch (OperationCanceledException ex)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    Trace.Info("Operation Cancelled as requested.");
                    throw;
                }
                // As in `Gather`, a cancellation not requested through this token is reported as
                // `InvalidOperationException`.
                Trace.Error($"Gather {schema.QueryType} was unexpectedly cancelled.", ex);
                throw new InvalidOperationException("Operation Cancelled", ex);
            }
        }

        /// <summary>
        /// Looks for a non-generic overload with only progress and token. The awaited result is
        /// cast to `T` at runtime, so a mismatched result type fails at that cast.
        /// </summary>
        public async Task<T> QueryAsync<T>(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {

            var method = GetType().GetMethod("QueryAsync", new[] { typeof(IProgress<IProgressDetails>), typeof(CancellationToken) });
            if (method == null)
                    throw new NotImplementedException("No Query defined with no options.");
            try
            {
                return (T)await ((dynamic)method.Invoke(this, new object[] {  progress, cancellationToken }));
            }
            catch (TargetInvocationException ex)
            {
                Trace.Error($"Query invoke with no options failed.", ex.InnerException ?? ex);
                throw ex.InnerException ?? ex;
            }
            catch (AggregateException ex)
            {
                Trace.Error("Query with no options failed.", (ex).InnerException ?? ex);
                throw (ex).InnerException ?? ex;
            }
            catch (OperationCanceledException ex)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    Trace.Info("Operation Cancelled as requested.");
                    throw;
                }
                Trace.Error($"Query with no options was unexpectedly cancelled.", ex);
                throw new InvalidOperationException("Operation Cancelled", ex);
            }
        }

        public async Task<T> QueryAsync<T>(object queryOptions, IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            // Takes the first query type whose options class equals the options' runtime type (or
            // any, when options are null) and whose result class is exactly `T`.
            var schema = AssetType?.ContractSchema?.QueryTypes?.FirstOrDefault(q => (queryOptions == null || q.OptionsClass == queryOptions.GetType()) && q.ResultClass == typeof(T));

            // A schema without an options class selects the parameterless overload. Otherwise the
            // overload is typed by the schema's options class or, when no schema matched, by the
            // options' runtime type. In that case `queryOptions` must be non-null.
            var method =(schema != null && schema.OptionsClass==null)? 
                GetType().GetMethod("QueryAsync", new[] { typeof(IProgress<IProgressDetails>), typeof(CancellationToken) })
                             : 
                GetType().GetMethod("QueryAsync", new[] { schema?.OptionsClass?? queryOptions.GetType(), typeof(IProgress<IProgressDetails>), typeof(CancellationToken) });
             if (method == null)
                throw new NotImplementedException($"No Query matching options of type {queryOptions.GetType().Name}");


             // Requires an exact `Task<T>` return type. For example, `T = object` against an
             // overload returning `Task<string>` is rejected here.
             if (method.ReturnType != typeof(Task<T>))
                 throw new NotImplementedException($"No Query matching return type {typeof(T).Name}");



             try
            {
                if (schema != null && schema.OptionsClass == null)
                {
                    return (T)await (dynamic)method.Invoke(this, new object[] { progress, cancellationToken });
                   
                }
                // Options are passed as given; the runtime type already selected this overload, so
                // no conversion is needed.
                return (T)await (dynamic)method.Invoke(this, new object[] { queryOptions, progress, cancellationToken });
            }
            catch (TargetInvocationException ex)
            {
                Trace.Error($"Query {schema?.QueryType??"unknown"} invoke failed.", ex.InnerException ?? ex);
                throw ex.InnerException ?? ex;
            }
            catch (AggregateException ex)
            {
                Trace.Error($"Query {schema?.QueryType ?? "unknown"} failed.", (ex).InnerException ?? ex);
                throw (ex).InnerException ?? ex;
            }
            catch (OperationCanceledException ex)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    Trace.Info("Operation Cancelled as requested.");
                    throw;
                }
                Trace.Error($"Query {schema?.QueryType ?? "unknown"} was unexpectedly cancelled.", ex);
                throw new InvalidOperationException("Operation Cancelled", ex);
            }
        }

        #region Warnings........

        /// <summary>
        /// `ConcurrentBag` enumerates a snapshot in no particular order, so warnings added during
        /// iteration are not seen by that loop.
        /// </summary>
        public IEnumerable<AssetAdaptorCollectionWarning> Warnings => _warnings;

        /// <summary>
        /// Subclasses override this to return extra fields for `Information`. The default reports
        /// full progress and returns `Information` itself.
        /// </summary>
        protected virtual Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            progress?.Report(new ProgressDetails(100));
            return Task.FromResult(Information);
        }

        public async Task<JObject> Initialize(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            // The wait sits outside the try, so a cancellation while waiting throws without
            // calling `Release` for a slot never acquired.
            await _initSemaphore.WaitAsync(cancellationToken);
            try
            {
                if (!_initializationComplete)
                {
                    var additions = await InitializationCallback(progress, cancellationToken);
                    // Null additions skip both `DeclaredAssetType` and the merge, but still mark
                    // initialization complete. Non-null additions overwrite or extend same-named
                    // fields.
                    if (additions != null)
                    {
                        Information["DeclaredAssetType"] = AssetTypeId;
                        Information.Merge(additions);
                    }
                    // Set only after the callback returns without throwing, so a failed
                    // initialization is attempted again by the next call.
                    _initializationComplete = true;
                }
                return Information;
            }
            finally
            {
                _initSemaphore.Release();
            }
        }
        /// <summary>
        /// Warnings are grouped by code, caption and severity. A repeat only records its affected
        /// entity and bumps `Count`, so its details and article are not stored, although every call
        /// is still logged and sent to telemetry. When the session feature flag is off, nothing is
        /// recorded, logged or sent.
        /// </summary>
        protected void AddWarning(int code, string caption, AssetAdaptorCollectionWarningSeverity severity,
            string details, string affectedEntity=null, string kbArticle=null)
        {

            if (!Session.Feature.IsEnabled("11_2023_50067_WARNING_FACILITY"))
                return;

            if(_warnings.Any(w=>w.Code==code && w.Title==caption && w.Severity==severity))
            {
                var warning = _warnings.First(w => w.Code == code && w.Title == caption && w.Severity == severity);
                AddWarningDetails(warning, affectedEntity);

            }
            else
            {
                _warnings.Add(new AssetAdaptorCollectionWarning(code, caption, details, severity, affectedEntity, kbArticle));
            }

            Trace.Info($"Collection Warning: Category: {severity} Caption: {caption} Details: {details??"none"}");
            Session.Telemetry.AddEvent("CollectionWarning", this.AssetTypeId, new Dictionary<string, string>
                {
                    { "InstanceId", InstanceId },
                    { "AssetTypeAdapter", GetType().ToString() },
                    { "Severity", severity.ToString() },
                    { "Caption", caption },
                    { "Details", details }
                }
            );

        }

        /// <summary>
        /// Blank data adds no detail, but `Count` still increases. For example, three repeats with
        /// entities "a", "" and "b" add two details and three counts.
        /// </summary>
        private void AddWarningDetails(AssetAdaptorCollectionWarning warning, string data)
        {
            if (!string.IsNullOrWhiteSpace(data))
            {
                if(warning.Details == null)
                {
                    warning.Details = new List<Detail>();
                }
                warning.Details.Add(new Detail(data));
            }
            warning.Count++;
        }

        #endregion
    }
}
