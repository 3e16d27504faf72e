/*
 * Collects manifest entries and fans them out: each entry passes OnAddingItemCallback, is stored
 * in this consumer's own manifest, goes to OnItemAddedCallback, and is then forwarded to every
 * downstream consumer registered through AddManifestConsumer. Commit and the CommitAsync overloads
 * choose between a typed options path and a JObject-based legacy Commit; the typed path finds its
 * method by reflection from the contract schema's CommitOptionsType. Initialize runs
 * InitializationCallback once, under a semaphore, and merges its result into Information.
 * SaveWarningsFile rolls up the warnings of the entries' source adaptors by code, writes them to a
 * JSON file and adds that file back as an entry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Exceptions;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using GartaTro.Collector.Common.Trace;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace GartaTro.Collector.Next.ManifestConsumer
{
	public abstract class ManifestConsumerBase : RuntimeObjectBase, IManifestConsumer, IManifestConsumerInformation, INextRuntimeObject
	{
		/// <summary>
		/// This consumer's own manifest: every entry added through Add lands here, and
		/// AddManifestConsumer and SaveWarningsFile read it back.
		/// </summary>
		private readonly IManifest _manifest;

		/// <summary>
		/// Downstream consumers; each one receives every entry after this consumer has stored it.
		/// </summary>
		private readonly List<IManifestConsumer> _manifestConsumers = new List<IManifestConsumer>();

		protected JObject Config { get; }

		protected ITrace Trace { get; }

		public IManifestConsumerTypeInformation ConsumerType { get; }

		public ICollectorSessionInformation Session => ConsumerType?.Session;

		public IManifestConsumable Manifest => _manifest;

		public JObject Information { get; }

		/// <summary>
		/// Admits one Initialize at a time, so InitializationCallback cannot run twice
		/// concurrently.
		/// </summary>
		private readonly SemaphoreSlim _initSemaphore = new SemaphoreSlim(1, 1);

		private IEnumerable<AssetAdaptorCollectionWarning> _warnings;

		public IEnumerable<AssetAdaptorCollectionWarning> Warnings => _warnings;

		private string _warningsFileName;

		public string WarningsFileName => _warningsFileName;

		/// <summary>
		/// Set only after the callback succeeds, so a failed Initialize is run again on the next
		/// call.
		/// </summary>
		private bool _initializationComplete = false;

		protected ManifestConsumerBase(IManifestConsumerTypeInformation consumerType, JObject consumerConfig)
			: base("ManifestConsumer", consumerType?.Name)
		{
			Enforce.NotNull(consumerType, "consumerType");
			ConsumerType = consumerType;
			// A null config becomes an empty JObject, so subclasses can read Config without a null
			// check.
			Config = consumerConfig ?? new JObject();
			_manifest = new Collector.Next.Manifest.Manifest(consumerType?.Session);
			// Seeded with identity fields; Initialize later merges the subclass's information on
			// top of them.
			Information = new JObject
			{
				{
					"InstanceId",
					base.InstanceId
				},
				{
					"ConsumerTypeId",
					consumerType?.Id
				},
				{
					"ConsumerTypeName",
					consumerType?.Name
				},
				{
					"InstanceSessionId",
					Session?.InstanceId
				},
				{
					"InstanceCreationTimestamp",
					base.CreationTimestamp
				}
			};
			Trace = new ContextLogger(consumerType?.Session?.Log, base.InstanceId);
			Trace.Debug("Manifest consumer created.");
		}

		public virtual Task Abort(CancellationToken cancellationToken)
		{
			Trace.Debug("Abort Requested. No action defined.");
			// Returns an already completed task holding false; the token is not used.
			return Task.FromResult(result: false);
		}

		protected virtual Task OnItemAddedCallback(IManifestEntryConsumable entry, CancellationToken cancellationToken)
		{
			// Add awaits this task but ignores its result.
			return Task.FromResult(entry);
		}

		protected virtual Task<IManifestEntryConsumable> OnAddingItemCallback(IManifestEntryConsumable entry, CancellationToken cancellationToken)
		{
			// The returned entry, not the incoming one, is what gets stored and forwarded, so
			// overrides may replace it.
			return Task.FromResult(entry);
		}

		public async Task AddManifestConsumer(IManifestConsumer manifestConsumer)
		{
			Enforce.NotNull(manifestConsumer, "manifestConsumer");
			// Replays the current entries into the new consumer before registering it, so it gets
			// everything added so far and, once registered, every later entry. The replay ignores
			// cancellation.
			foreach (IManifestEntryConsumable entry in Manifest.Entries)
			{
				await manifestConsumer.Add(entry, CancellationToken.None);
			}
			_manifestConsumers.Add(manifestConsumer);
		}

		public virtual async Task Add(IManifestEntryConsumable entry, CancellationToken cancellationToken)
		{
			if (entry == null)
			{
				return;
			}
			// From here on processedEntry is used, though the debug line still names the incoming
			// entry.
			IManifestEntryConsumable processedEntry = await OnAddingItemCallback(entry, cancellationToken);
			Trace.Debug("Adding single manifest Entry " + entry.Name + ".");
			_manifest.Add(processedEntry, deferOnSessionCallback: true);
			await OnItemAddedCallback(processedEntry, cancellationToken);
			// Forwards to all downstream consumers concurrently and waits for all of them. If one
			// fails, the others still run and the await rethrows the failure. With no consumers it
			// completes at once.
			await Task.WhenAll(_manifestConsumers.Select((IManifestConsumer consumer) => consumer.Add(processedEntry, cancellationToken)));
		}

		public async Task Add(IManifestConsumable entries, CancellationToken cancellationToken)
		{
			Enforce.NotNull(entries, "entries");
			Trace.Debug(string.Format("Adding manifest with {0} entries.", entries.Count));
			// Entries go in one after another, and each is fully forwarded before the next starts.
			foreach (IManifestEntryConsumable entry in entries.Entries)
			{
				await Add(entry, cancellationToken);
			}
		}

		public async Task Add(BlockingCollection<IManifestEntry> entries, CancellationToken cancellationToken)
		{
			if (entries == null)
			{
				throw new ArgumentNullException("entries");
			}
			Trace.Debug("Starting entries feeder....");
			// Blocks until items arrive and ends only when the producer calls CompleteAdding;
			// cancelling the token throws OperationCanceledException here. Each item must also
			// implement IManifestEntryConsumable, or the cast throws InvalidCastException.
			foreach (IManifestEntry entry in entries.GetConsumingEnumerable(cancellationToken))
			{
				await Add((IManifestEntryConsumable)entry, cancellationToken);
			}
			Trace.Debug("Adding Done. No more entries from this feeder.");
		}

		public ICollectionInfo CollectionInfo()
		{
			return new CollectionInfo(this);
		}

		public virtual Task Commit(IProgress<double> progress, CancellationToken cancellationToken, JObject config = null)
		{
			StepProgressHandlerDouble progressHandler = new StepProgressHandlerDouble(progress, 1, Trace);
			// A schema with no options type goes straight to the untyped CommitAsync.
			if (ConsumerType?.ContractSchema != null && ConsumerType.ContractSchema.CommitOptionsType == (Type)null)
			{
				return CommitAsync(progressHandler.NextStepProgress(), cancellationToken, default(PauseToken));
			}
			// When an options type is present, the JObject config is deserialized into that type,
			// or a default instance is made when config is null. The typed path then runs with
			// TCommitOptions bound to object.
			if (ConsumerType?.ContractSchema?.CommitOptionsType != (Type)null)
			{
				return this.CommitAsync<object>(config == null ? Activator.CreateInstance(ConsumerType?.ContractSchema?.CommitOptionsType) : config.ToObject(ConsumerType?.ContractSchema?.CommitOptionsType), progressHandler.NextStepProgress(), cancellationToken, default(PauseToken));
			}
			// Reached only when there is no contract schema, so such a consumer must override
			// Commit itself.
			throw new NotImplementedException("Legacy Commit");
		}

		public async Task CommitAsync<TCommitOptions>(TCommitOptions config, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, PauseToken pauseToken) where TCommitOptions : class, new()
		{
			try
			{
				// With no options type, a schema, or a null config, the call goes to the untyped
				// overload. Only a null schema with a non-null config continues, and the config's
				// own runtime type is then used for the lookup below.
				if (ConsumerType?.ContractSchema?.CommitOptionsType == (Type)null)
				{
					if (ConsumerType?.ContractSchema != null || config == null)
					{
						await CommitAsync(progress, cancellationToken, pauseToken);
						return;
					}
				}
				// A config whose runtime type differs from the schema's options type is rejected
				// with MatchNotFoundException; the outer catch logs it and rethrows.
				if (config != null && ConsumerType?.ContractSchema != null && config.GetType() != ConsumerType.ContractSchema.CommitOptionsType)
				{
					throw new MatchNotFoundException("Invalid Commit Options Type - Expected " + ConsumerType?.ContractSchema?.CommitOptionsType?.Name + " but got " + config.GetType().Name);
				}
				// Looks up a public CommitAsync overload whose first parameter is exactly the
				// options type. For example, options type FooOptions needs CommitAsync(FooOptions,
				// IProgress<IProgressDetails>, CancellationToken, PauseToken).
				MethodInfo method = GetType().GetMethod("CommitAsync", new Type[4]
				{
					ConsumerType?.ContractSchema?.CommitOptionsType ?? config.GetType(),
					typeof(IProgress<IProgressDetails>),
					typeof(CancellationToken),
					typeof(PauseToken)
				});
				if (method == null)
				{
					throw new NotImplementedException("CommitAsync method accepting " + config?.GetType().Name + " not found");
				}
				// Config is null here only when the schema supplies a non-null options type, so
				// CreateInstance always has a type to build.
				await (Task)method.Invoke(this, new object[4]
				{
					(object)config ?? Activator.CreateInstance(ConsumerType.ContractSchema.CommitOptionsType),
					progress,
					cancellationToken,
					pauseToken
				});
			}
			catch (NotImplementedException)
			{
				// This also catches the NotImplementedException thrown by the untyped overload. It
				// is rethrown when a schema names an options type other than JObject. With no
				// schema or JObject options, the legacy Commit is tried instead. The rethrow
				// escapes the catch below, so it is not logged.
				if (ConsumerType?.ContractSchema != null && ConsumerType?.ContractSchema?.CommitOptionsType != typeof(JObject))
				{
					throw;
				}
				Trace.Debug("New pattern Method not found. Fallback to Legacy Commit");
				StepProgressHandler progressHandler = new StepProgressHandler(progress, 1, Trace);
				try
				{
					if (config != null)
					{
						// Options that are not a JObject are converted with JObject.FromObject, so
						// the legacy Commit gets either a JObject or null.
						if (!(config is JObject config2))
						{
							await Commit(progressHandler.NextStepProgressDouble(), cancellationToken, JObject.FromObject(config));
						}
						else
						{
							await Commit(progressHandler.NextStepProgressDouble(), cancellationToken, config2);
						}
					}
					else
					{
						await Commit(progressHandler.NextStepProgressDouble(), cancellationToken, null);
					}
				}
				catch (Exception ex2)
				{
					// Fallback failures are logged here because the outer catch does not see
					// exceptions thrown from this catch block.
					Trace.Error("Consumer Failed Commit.", ex2);
					throw;
				}
			}
			catch (Exception ex)
			{
				Trace.Error("Consumer Failed Commit.", ex);
				throw;
			}
		}

		public virtual Task CommitAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, PauseToken pauseToken)
		{
			// Only consumers without a schema or with JObject options fall back to the legacy
			// Commit. Others get the NotImplementedException that the typed CommitAsync catches.
			if (ConsumerType?.ContractSchema != null && ConsumerType.ContractSchema.CommitOptionsType != typeof(JObject))
			{
				throw new NotImplementedException("CommitAsync");
			}
			StepProgressHandler progressHandler = new StepProgressHandler(progress, 1, Trace);
			return Commit(progressHandler.NextStepProgressDouble(), cancellationToken);
		}

		protected virtual Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
		{
			// Reports completion at once and returns Information itself, which Initialize then
			// merges into itself.
			progress?.Report(new ProgressDetails(100.0));
			return Task.FromResult(Information);
		}

		public async Task<JObject> Initialize(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
		{
			// The wait happens before the try, so a cancelled wait never releases a slot it did
			// not take.
			await _initSemaphore.WaitAsync(cancellationToken);
			try
			{
				if (!_initializationComplete)
				{
					JObject cInformation = await InitializationCallback(progress, cancellationToken);
					// A null result leaves Information as seeded; otherwise JObject.Merge adds or
					// overwrites its properties.
					if (cInformation != null)
					{
						Information.Merge(cInformation);
					}
					Trace.Info($"Consumer Initialized. {Information}");
					_initializationComplete = true;
				}
			}
			finally
			{
				_initSemaphore.Release();
			}
			return Information;
		}

		private void GenerateWarningsFile(string adapterName)
		{
			string contents = JsonConvert.SerializeObject(Warnings, Formatting.Indented, new JsonSerializerSettings
			{
				NullValueHandling = NullValueHandling.Ignore
			});
			// The UTC stamp has minute resolution, so two runs for the same adapter within one
			// minute overwrite the same file. The path is relative, so the file lands in the
			// current working directory.
			_warningsFileName = "Warnings_" + adapterName + "_" + DateTime.UtcNow.ToString("yyyy_MM_dd_HH_mm", CultureInfo.InvariantCulture) + ".json";
			File.WriteAllText(WarningsFileName, contents);
		}

		public IEnumerable<AssetAdaptorCollectionWarning> GenerateWarningsRolledUp(IEnumerable<IAssetAdaptorInformation> adapters, CancellationToken cancellationToken)
		{
			// Every Details list must be non-null. The first warning seen for each code is kept
			// and changed in place, so the adaptors' own warning objects change too.
			IEnumerable<AssetAdaptorCollectionWarning> warnings = adapters.SelectMany((IAssetAdaptorInformation a) => a.Warnings);
			Dictionary<long, AssetAdaptorCollectionWarning> rolledUpWarnings = new Dictionary<long, AssetAdaptorCollectionWarning>();
			foreach (AssetAdaptorCollectionWarning warning in warnings)
			{
				// For example, two warnings with code 7 and details for entities A,B and B,C merge
				// into one with details A,B,B,C. After the distinct step below this becomes A,B,C
				// with Count 3.
				if (!rolledUpWarnings.ContainsKey((long)warning.Code))
				{
					rolledUpWarnings.Add((long)warning.Code, warning);
					continue;
				}
				rolledUpWarnings.TryGetValue((long)warning.Code, out var existingWarning);
				// An empty first list is replaced by the later list object itself instead of being
				// filled from it.
				if (!existingWarning.Details.Any())
				{
					existingWarning.Details = warning.Details;
				}
				else
				{
					existingWarning.Details.AddRange(warning.Details);
				}
			}
			// Sorted ascending by Severity. The returned sequence is lazy and sorts again on each
			// enumeration, but it holds the same objects that the ForEach below updates.
			IOrderedEnumerable<AssetAdaptorCollectionWarning> rolledUpWarningsOrdered = rolledUpWarnings.Values.ToList().OrderBy((AssetAdaptorCollectionWarning x) => x.Severity);
			rolledUpWarningsOrdered.ToList().ForEach(delegate(AssetAdaptorCollectionWarning warning)
			{
				// Keeps the first detail for each AffectedEntity and sets Count to the number
				// kept.
				List<Detail> list = warning.Details.DistinctBy((Detail d) => d.AffectedEntity).ToList();
				warning.Details = list;
				warning.Count = list.Count;
			});
			return rolledUpWarningsOrdered;
		}

		public async Task SaveWarningsFile(CancellationToken cancellationToken)
		{
			// Does nothing unless this session feature is enabled; Session must be non-null at
			// this point.
			if (!Session.Feature.IsEnabled("11_2023_50067_WARNING_FACILITY"))
			{
				return;
			}
			// Distinct source adaptors with a non-blank instance id. The query is lazy and runs
			// again at each later use.
			IEnumerable<IAssetAdaptorInformation> assetAdaptors = Manifest.Entries.Select((IManifestEntryConsumable x) => x.SourceInstance).Where((IAssetAdaptorInformation x) => x != null && !string.IsNullOrWhiteSpace(x.InstanceId)).Distinct();
			if (!assetAdaptors.Any())
			{
				return;
			}
			_warnings = GenerateWarningsRolledUp(assetAdaptors, cancellationToken);
			if (_warnings != null && _warnings.Any())
			{
				// The file is named after the first adaptor's asset type, even when several
				// adaptors contributed warnings.
				string adapterName = assetAdaptors.First().AssetType.Id;
				GenerateWarningsFile(adapterName);
				// The file goes in through Add, so it passes the callbacks and reaches downstream
				// consumers like any other entry.
				await AddFilesToConsumer(cancellationToken);
			}
		}

		private async Task AddFilesToConsumer(CancellationToken cancellationToken)
		{
			// The data type comes from the file's extension, and the Source attribute records the
			// file name.
			LocalFile localFile = new LocalFile(null, WarningsFileName, EntryDataTypes.FromExtension(WarningsFileName));
			localFile.Attributes["Source"] = WarningsFileName;
			await Add(localFile, cancellationToken);
		}
	}
}
