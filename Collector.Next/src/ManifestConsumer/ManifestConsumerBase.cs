using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Collector.Common.Helper;
using Collector.Common.Interfaces;
using Collector.Common.Progress;
using Collector.Common.Trace;
using Collector.Next.Exceptions;
using Collector.Next.Interfaces;
using Collector.Next.Manifest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Collector.Next.ManifestConsumer
{
    [SuppressMessage("ReSharper", "MemberCanBeProtected.Global")]
    public abstract class ManifestConsumerBase : RuntimeObjectBase, IManifestConsumer
    {
        private readonly IManifest _manifest;
        private bool _initializationComplete;
        /// <summary>
        /// Chained consumers; each receives every entry after this consumer has stored it.
        /// </summary>
        private readonly List<IManifestConsumer> _manifestConsumers = new List<IManifestConsumer>();
        /// <summary>
        /// Serialises Initialize so the callback runs at most once even when called concurrently.
        /// </summary>
        private readonly SemaphoreSlim _initSemaphore = new SemaphoreSlim(1, 1);

        protected ManifestConsumerBase(IManifestConsumerTypeInformation consumerType, JObject consumerConfig) : base("ManifestConsumer", consumerType?.Name)
        {
            Enforce.NotNull(consumerType, nameof(consumerType));

            ConsumerType = consumerType;
            Config = consumerConfig ?? new JObject();
            // Each consumer owns its manifest, bound to the type's session; Manifest exposes it
            // read-only to others.
            _manifest = new Collector.Next.Manifest.Manifest(consumerType?.Session);
            // Base information; the result of InitializationCallback is merged into this same
            // object.
            Information = new JObject
            {
                ["InstanceId"] = InstanceId,
                ["ConsumerTypeId"] = consumerType?.Id,
                ["ConsumerTypeName"] = consumerType?.Name,
                ["InstanceSessionId"] = Session?.InstanceId,
                ["InstanceCreationTimestamp"] = CreationTimestamp
            };
            Trace = new ContextLogger(consumerType?.Session?.Log, InstanceId);

            Trace.Debug("Manifest consumer created.");
        }

        public IManifestConsumerTypeInformation ConsumerType { get; }
        public ICollectorSessionInformation Session => ConsumerType?.Session;
        public IManifestConsumable Manifest => _manifest;
        public JObject Information { get; }

        protected JObject Config { get; }
        protected ITrace Trace { get; }

        public virtual Task Abort(CancellationToken cancellationToken)
        {
            Trace.Debug("Abort Requested. No action defined.");
            return Task.FromResult(false);
        }

        protected virtual Task OnItemAddedCallback(IManifestEntryConsumable entry, CancellationToken cancellationToken)
        {
            return Task.FromResult(entry);
        }

        protected virtual Task<IManifestEntryConsumable> OnAddingItemCallback(IManifestEntryConsumable entry, CancellationToken cancellationToken)
        {
            return Task.FromResult(entry);
        }

        /// <summary>
        /// Replays entries already held before registering, so a late consumer still sees all of
        /// them. Entries added while the replay runs are not forwarded to it. The replay ignores
        /// cancellation.
        /// </summary>
        public async Task AddManifestConsumer(IManifestConsumer manifestConsumer)
        {
            Enforce.NotNull(manifestConsumer, nameof(manifestConsumer));
            foreach (var i in Manifest.Entries)
            {
                await manifestConsumer.Add(i, CancellationToken.None);
            }

            _manifestConsumers.Add(manifestConsumer);
        }

        /// <summary>
        /// A null entry is skipped silently. The callback may replace the entry for this manifest,
        /// but the original entry, not the replacement, goes to OnItemAddedCallback and to the
        /// chained consumers.
        /// </summary>
        public virtual async Task Add(IManifestEntryConsumable entry, CancellationToken cancellationToken)
        {
            if (entry == null)
            {
                return;
            }

            var processed = await OnAddingItemCallback(entry, cancellationToken);
            Trace.Debug($"Adding single manifest Entry {entry.Name}.");

            _manifest.Add(processed, true);
            await OnItemAddedCallback(entry, cancellationToken);
            // Chained consumers get the entry in parallel; the first failure faults this call,
            // after all have been started.
            await Task.WhenAll(_manifestConsumers.Select(consumer => consumer.Add(entry, cancellationToken)));
        }

        public async Task Add(IManifestConsumable entries, CancellationToken cancellationToken)
        {
            Enforce.NotNull(entries, nameof(entries));
            Trace.Debug($"Adding manifest with {entries.Count} entries.");

            foreach (var i in entries.Entries)
            {
                await Add(i, cancellationToken);
            }
        }

        /// <summary>
        /// Blocks until the collection is marked complete or the token is cancelled; entries are
        /// processed one at a time in arrival order.
        /// </summary>
        public async Task Add(BlockingCollection<IManifestEntry> entries, CancellationToken cancellationToken)
        {
            if (entries == null)
            {
                throw new ArgumentNullException(nameof(entries));
            }

            Trace.Debug("Starting entries feeder....");

            foreach (var i in entries.GetConsumingEnumerable(cancellationToken))
            {
                await Add(i, cancellationToken);
            }

            Trace.Debug("Adding Done. No more entries from this feeder.");
        }

        public ICollectionInfo CollectionInfo()
        {
            return new CollectionInfo(this);
        }

        /// <summary>
        ///     Commits the Consumer to complete its processing, maybe to report results or save final State.
        ///     This Version of the <see cref="Commit(IProgress{double}, CancellationToken, JObject)"/> uses the legacy patterns. 
        ///     It is kept for backwards compatibility until all consumers have been upgraded to the new pattern. Never call this method in a consumer directly.
        ///     In ManifestConsumerBase the default implementation works as follows:
        ///         If no CommitOptionsType is defined in the contract, it will call the <see cref="CommitAsync(IProgress{IProgressDetails}, CancellationToken, PauseToken)"/> without any commit options.
        ///         If a CommitOptionsType is defined in the contract, it will create an instance of the commitOptionsType and call the new 
        ///         <see cref="CommitAsync{TCommitOptions}(TCommitOptions, IProgress{IProgressDetails}, CancellationToken, PauseToken)"/> method generically with the instance.
        /// </summary>
        public virtual Task Commit(IProgress<double> progress, CancellationToken cancellationToken, JObject commitOptions = null)
        {
            // One-step progress; the single step is handed to the chosen commit path.
            var stepProg = new StepProgressHandlerDouble(progress, 1, Trace);
            // Contract without options type: use the option-less pattern, so any passed
            // commitOptions are ignored.
            if (ConsumerType?.ContractSchema != null && ConsumerType.ContractSchema.CommitOptionsType == null) // if contract exists but commit options are null - fallback to old pattern
                return CommitAsync(stepProg.NextStepProgress(), cancellationToken, default(PauseToken));

            // Contract with options type: null options become a default instance, otherwise the
            // JSON is converted to that type; conversion errors propagate.
            if (ConsumerType?.ContractSchema?.CommitOptionsType != null) // if contract is not null and commit options ARE NOT null - use new pattern
                return this.CommitAsync(commitOptions == null ? Activator.CreateInstance(ConsumerType?.ContractSchema?.CommitOptionsType) : commitOptions.ToObject(ConsumerType?.ContractSchema?.CommitOptionsType), stepProg.NextStepProgress(), cancellationToken, default(PauseToken));

            // Reached without a contract; a subclass that commits without a contract must override
            // this method.
            throw new NotImplementedException("Legacy Commit");
        }

        /// <summary>
        /// Kominiziert die Einlieferung der gelieferten Daten. Der consumer wird die gelieferten Daten nun zu einem Ergebnis zusammenführen um
        /// nachgelagerten Prozessen Ergebnisse liefern kann.
        /// </summary>
        /// <exception cref="MatchNotFoundException"></exception>
        /// <exception cref="NotImplementedException"></exception>
        public virtual async Task CommitAsync<TCommitOptions>(TCommitOptions commitOptions, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, PauseToken pauseToken)
            where TCommitOptions : class, new()
        {
            try
            {
                // Option-less path when the contract names no options type, or when there is no
                // contract and no options to dispatch on.
                if (ConsumerType?.ContractSchema?.CommitOptionsType == null && (ConsumerType?.ContractSchema != null || commitOptions == null)) 
                {
                    //no commit options type in contract - use old pattern
                    await CommitAsync(progress, cancellationToken, pauseToken);
                    return;
                }

                if (commitOptions != null) // commit options passed, check them against the contract type
                {
                    // Exact type match is required; a subclass of the contract type is rejected.
                    if (ConsumerType?.ContractSchema != null && commitOptions.GetType() != ConsumerType.ContractSchema.CommitOptionsType)  //contract exists, but passed type does not match contract type
                        throw new MatchNotFoundException($"Invalid Commit Options Type - Expected {ConsumerType?.ContractSchema?.CommitOptionsType?.Name} but got {typeof(TCommitOptions).Name}");
                }

                // Looks up a public CommitAsync overload taking the concrete options type, the
                // contract type winning over the runtime type. Without a contract, options are
                // never null here.
                var method = GetType().GetMethod("CommitAsync", new[] { ConsumerType?.ContractSchema?.CommitOptionsType ?? commitOptions.GetType(), typeof(IProgress<IProgressDetails>), typeof(CancellationToken), typeof(PauseToken) });
                if (method == null) // abstract (non implemented) method not found
                    throw new NotImplementedException($"CommitAsync method accepting {commitOptions?.GetType().Name} not found");

                // Null options become a default instance of the contract type; errors thrown by
                // the invoked method surface wrapped in TargetInvocationException.
                await (Task)method.Invoke(this, new[] { commitOptions ?? Activator.CreateInstance(ConsumerType.ContractSchema.CommitOptionsType), progress, cancellationToken, pauseToken });
            }
            catch (NotImplementedException)
            {
                //When commitoptions type not in contract only JObject-Consumers shall do fallback.
                if (ConsumerType?.ContractSchema != null && ConsumerType?.ContractSchema?.CommitOptionsType != typeof(JObject)) throw;
                // The fallback needs a legacy Commit override; the base Commit would lead back here.
                if (GetType().GetMethod(nameof(Commit), new[] { typeof(IProgress<double>), typeof(CancellationToken), typeof(JObject) })?.DeclaringType == typeof(ManifestConsumerBase)) throw;

                Trace.Debug("New pattern Method not found. Fallback to Legacy Commit");
                var stepProg = new StepProgressHandler(progress, 1, Trace);
                try
                {
                    if (commitOptions == null) {
                        await Commit(stepProg.NextStepProgressDouble(), cancellationToken );
                        return;
                    }
                    if (commitOptions is JObject jobject) {
                        await Commit(stepProg.NextStepProgressDouble(), cancellationToken, jobject);
                        return;
                    }
                    // Non-JObject options are serialised to JSON for the legacy signature.
                    await Commit(stepProg.NextStepProgressDouble(), cancellationToken, JObject.FromObject(commitOptions));
                }
                catch (Exception exception)
                {
                    Trace.Error("Consumer Failed Commit.", exception);
                    throw;
                }
            }
            catch (Exception exception)
            {
                Trace.Error("Consumer Failed Commit.", exception);
                throw;
            }
        }

        /// <summary>
        ///  This Method needs to be Overwritten by every Manifest Consumer
        /// </summary>
        /// <exception cref="NotImplementedException"></exception>
        public virtual Task CommitAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, PauseToken pauseToken)
        {
            // Without a contract, or with JObject options, this default forwards to the legacy
            // Commit; an override of neither method then throws from there.
            if (ConsumerType?.ContractSchema != null && ConsumerType?.ContractSchema?.CommitOptionsType != typeof(JObject)) //only fall back without a contract or with JObject commit options
                throw new NotImplementedException(nameof(CommitAsync));

            var stepProg = new StepProgressHandler(progress, 1, Trace);
            return Commit(stepProg.NextStepProgressDouble(), cancellationToken);
        }

        /// <summary>
        /// Default reports completion and returns Information itself, so merging it into
        /// Information changes nothing.
        /// </summary>
        protected virtual Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            progress?.Report(new ProgressDetails(100));
            return Task.FromResult(Information);
        }

        public async Task<JObject> Initialize(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Cancellation while waiting throws before the lock is held, so the finally does not
            // release it.
            await _initSemaphore.WaitAsync(cancellationToken);
            try
            {
                if (!_initializationComplete)
                {
                    var result = await InitializationCallback(progress, cancellationToken);
                    // A null result still marks initialisation complete.
                    if (result != null)
                    {
                        Information.Merge(result);
                    }

                    // Set only on success; if the callback throws, the next call runs it again.
                    _initializationComplete = true;
                }

                return Information;
            }
            finally
            {
                _initSemaphore.Release();
            }
        }
    }
}
