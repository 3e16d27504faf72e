/*
 * Builds a session that holds the configuration, logging, feature toggles, secrets vault and data
 * store, and acts as a registry and factory for asset adaptors and manifest consumers. Adaptor and
 * consumer types are discovered lazily. The first lookup of each kind loads matching DLLs from the
 * program's directories, scans the loaded assemblies for concrete implementations, wraps each one
 * in a generic dynamic type and registers it; later lookups reuse that registry. The Make methods
 * find a registered type by name or by config class, convert a JSON config into the type's
 * declared class when it has one, and ask the type to build the instance. New consumers are then
 * given a host-info JSON entry and the current log files, and a small toggle class reads enabled
 * feature names from the session configuration.
 */
using Collector.Common.Helper;
using Collector.Common.Interfaces;
using Collector.Common.Progress;
using Collector.Common.Trace;
using Collector.Next.AssetType;
using Collector.Next.DataStorage;
using Collector.Next.Exceptions;
using Collector.Next.Interfaces;
using Collector.Next.Manifest;
using Collector.Next.ManifestConsumer;
using Collector.Next.SecretsVault;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace Collector.Next.Session
{
    /// <summary>
    /// The lookups lock on each list object itself, and every lookup goes through the GetAllEnabled
    /// methods, so the first access to either registry starts assembly loading and scanning.
    /// </summary>
    public class CollectorSession : RuntimeObjectBase, ICollectorSession
    {
        /// <summary>
        /// Indicates if automatic loading took place
        /// </summary>
        private bool _autoRegisterAssetTypeAdaptorsDone = false;

        /// <summary>
        /// Indicates if automatic loading took place
        /// </summary>
        private bool _autoRegisterConsumerTypeAdaptorsDone = false;

        /// <summary>
        /// List of added or loaded asset types
        /// </summary>
        private readonly List<IAssetType> _assetTypes;

        /// <summary>
        /// List of added or loaded consumer types
        /// </summary>
        private readonly List<IManifestConsumerType> _manifestConsumerTypes;

        /// <summary>
        /// These are file-name patterns for Directory.GetFiles. The asterisk matches any middle
        /// part, so only DLLs with this fixed prefix and suffix in the searched directories are
        /// loaded for discovery.
        /// </summary>
        private const string ConsumerAssemblyNamePattern = "GartaTro.Consumer.*.dll";
        private const string AssetTypeAssemblyNamePattern = "GartaTro.AssetType.*.dll";

        /// <summary>
        /// if enabled, then the collector will use a FilesystemSecretsVault instead of in-memory version
        /// </summary>
        private const string FeatureToggleEnableLocalStorage = "10_21_32363_COLLECTOR_LOCALSTORAGE";

        /// <summary>
        /// Only its initializer sets this field, so the first lookup of each registry always runs
        /// discovery, and the Done flags keep it from running again.
        /// </summary>
        private readonly bool _autoRegisterAdaptors = true;

        /// <summary>
        /// Both optional parameters may be null. A null trace is passed to ContextLogger as it is,
        /// and a null platform info is replaced by one whose label carries the executing assembly's
        /// version.
        /// </summary>
        public CollectorSession(JObject config, ITrace traceLog = null, IPlatformInfo platformInfo = null)
            : base("Session")
        {
            // A null config becomes an empty object, so the feature toggle below finds no features
            // and the in-memory vault is chosen.
            Config = config ?? new JObject();

            _assetTypes = new List<IAssetType>();
            _manifestConsumerTypes = new List<IManifestConsumerType>();
            // Feature must exist before the vault choice below, because that choice queries it.
            Feature = new SessionFeatureToggle(Config);

            ExecutionContext = platformInfo ?? new PlatformInfo("Collector.Next - " + Assembly.GetExecutingAssembly().GetName().Version);

            // Log is set before the vault and data store are built. Their constructors receive
            // this partly built session, so Config, Feature, ExecutionContext and Log are already
            // assigned when they run.
            Log = new ContextLogger(traceLog, InstanceId);

            if (Feature.IsEnabled(FeatureToggleEnableLocalStorage))
            {
                SecureString vaultPassphrase = null;
                Secrets = new FilesystemSecretsVault(this, vaultPassphrase);
            }
            else
            {
                Secrets = new InMemorySecretsVault(this);
            }

            // The data store is the filesystem one whatever the toggles say; only the vault
            // depends on the feature toggle.
            DataStore = new FilesystemDataStore(this);

            Log.Debug("Collector Session Created.");
        }

        /// <summary>
        /// Scans all assemblies that are currently loaded for a certain interface and returns
        /// a list of types that implement that interface as long as they're not abstract
        /// </summary>
        /// <typeparam name="TType"></typeparam>
        /// <returns></returns>
        private static IEnumerable<Type> ScanAdaptors<TType>()
        {
            // The query is deferred and runs only when the caller enumerates it. In the
            // GetAllEnabled methods that happens after LoadLocalAdapters, so freshly loaded DLLs
            // are included. Dynamic assemblies are removed before GetExportedTypes, which they do
            // not support. A type matches when TType is among its interfaces and it is neither
            // abstract nor an interface, so each matching type yields exactly one result.
            return
                from t in AppDomain.CurrentDomain.GetAssemblies().Where(p => !p.IsDynamic)
                    .SelectMany(a => a.GetExportedTypes()).ToArray()
                from i in t.GetInterfaces()
                where !t.IsAbstract && !t.IsInterface && i == typeof(TType)
                select t;
        }

        /// <summary>
        ///     Manually registers an asset type and adds it to the list.
        /// </summary>
        /// <param name="assetType"></param>
        public void Register(IAssetType assetType)
        {
            // A null asset type is rejected by Enforce before any of its properties are read.
            Enforce.NotNull(assetType, nameof(assetType));

            // A type flagged Disabled is dropped without a log entry and never enters the list.
            if (assetType.Accessibility.HasFlag(AssetTypeAccessibility.Disabled))
                return;

            // A new type replaces an existing one that shares either its Id or its Name, so the
            // last registration wins. For example, registering Id "X" twice leaves only the second
            // instance in the list.
            var existing = _assetTypes.SingleOrDefault(r => r.Id == assetType.Id || r.Name == assetType.Name);
            if (existing != null)
            {
                Log.Warn($"Conflicting asset type while registering {assetType.Id} - previous one is being removed");
                _assetTypes.Remove(existing);
            }

            Log.Debug($"Adding asset type {assetType.Id}");
            _assetTypes.Add(assetType);
        }

        /// <summary>
        ///     Manually registers a Consumer Type and adds it to the list.
        /// </summary>
        /// <param name="consumerType"></param>
        public void Register(IManifestConsumerType consumerType)
        {
            Enforce.NotNull(consumerType, nameof(consumerType));
            // As with asset types, a type flagged Disabled is ignored before the lock is taken.
            if (consumerType.Accessibility.HasFlag(ManifestConsumerTypeAccessibility.Disabled))
                return;
            // Unlike the asset overload, this method takes the list lock itself. Monitor locks are
            // re-entrant, so calls from GetAllEnabledConsumerTypes, which already holds this lock,
            // do not block.
            lock (_manifestConsumerTypes)
            {
                var existing = _manifestConsumerTypes.SingleOrDefault(r => r.Id == consumerType.Id || r.Name == consumerType.Name);
                if (existing != null)
                {
                    Log.Warn($"Conflicting consumer type while registering {consumerType.Id} - previous one is being removed");
                    _manifestConsumerTypes.Remove(existing);
                }

                Log.Debug($"Adding manifest consumer type {consumerType.Id}");
                _manifestConsumerTypes.Add(consumerType);
            }
        }

        /// <summary>
        ///     Returns the path to the assembly.
        /// </summary>
        private static string AssemblyDirectory
        {
            get
            {
                var codeBase = Assembly.GetExecutingAssembly().CodeBase;
                if (string.IsNullOrEmpty(codeBase))
                    return null;

                var uri = new UriBuilder(codeBase);

                return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            }
        }

        /// <summary>
        /// Loads every DLL that matches filePattern so that ScanAdaptors can see its types. A file
        /// that fails to load is logged as a warning and the remaining files still load, but an
        /// error thrown by Directory.GetFiles itself is not caught.
        /// </summary>
        private void LoadLocalAdapters(string filePattern)
        {
            // GetDirectoryName strips the trailing separator from the base directory, so
            // "/opt/app/" becomes "/opt/app" and can be compared as a string with the entry
            // assembly's directory.
            var baseDir = Path.GetDirectoryName(AppContext.BaseDirectory);
            // When there is no entry assembly, the executing assembly's directory is used instead.
            var dir = Assembly.GetEntryAssembly() != null
                ? Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location ?? ".")
                : Path.GetDirectoryName(Assembly.GetExecutingAssembly()?.Location ?? ".");

            // The entry assembly's directory is searched first, then the program's base directory.
            // A directory is searched only once when the two paths are the same string. A DLL
            // present in both places is loaded from each.
            var locations = baseDir != dir && !string.IsNullOrWhiteSpace(dir) ? new[] { dir, baseDir } : new[] { baseDir };
            foreach (var location in locations)
            {
                foreach (var file in Directory.GetFiles(location, filePattern, SearchOption.TopDirectoryOnly))
                {
                    try
                    {
                        // LoadFrom adds the assembly to the current AppDomain, where the later
                        // scan finds it.
                        Assembly.LoadFrom(file);
                        Log.Debug($"{file} Loaded.");
                    }
                    catch (Exception e)
                    {
                        Log.Warn(string.Format("Failed to load {0} due to {1}", file, e));
                    }
                }
            }
        }

        /// <summary>
        /// Returns only types flagged Enabled. The first call runs discovery inside the list lock,
        /// so callers that arrive at the same time wait and discovery happens once.
        /// </summary>
        private IEnumerable<IAssetType> GetAllEnabledAssetTypes()
        {
            lock (_assetTypes)
            {
                if (_autoRegisterAssetTypeAdaptorsDone || !_autoRegisterAdaptors)
                {
                    return
                        _assetTypes.FindAll(
                            at => at.Accessibility.HasFlag(AssetTypeAccessibility.Enabled));
                }
                // DLLs are loaded before the scan so that their adaptor classes are among the
                // assemblies being scanned.
                LoadLocalAdapters(AssetTypeAssemblyNamePattern);

                var adapterTypes = ScanAdaptors<IAssetAdaptor>();
                foreach (var adapterType in adapterTypes)
                {
                    try
                    {
                        // Each adaptor class T is wrapped as DynamicAssetType<T>, built with this
                        // session. A wrapper that fails is logged and skipped, so one bad adaptor
                        // does not stop the others from registering.
                        var type = typeof(DynamicAssetType<>).MakeGenericType(adapterType);
                        var type1 = (IAssetType)Activator.CreateInstance(type, new object[] { this });
                        Register(type1);
                    }
                    catch (Exception e)
                    {
                        Log.Error($"Failed to register {adapterType.Name}", e);
                    }
                }

                // The flag is set even when some registrations failed, so failed adaptors are not
                // retried on later calls.
                _autoRegisterAssetTypeAdaptorsDone = true;
            }

            // FindAll returns a new list, so callers never enumerate the shared registry directly.
            return _assetTypes.FindAll(at => at.Accessibility.HasFlag(AssetTypeAccessibility.Enabled));
        }

        /// <summary>
        /// Every read of this property goes through the discovery check and builds a fresh filtered
        /// list.
        /// </summary>
        public IEnumerable<IAssetTypeInformation> AssetTypes => GetAllEnabledAssetTypes();

        /// <summary>
        /// Unlike the asset version, this returns every registered consumer type with no Enabled
        /// filter. Types flagged Disabled were already refused by Register.
        /// </summary>
        private IEnumerable<IManifestConsumerType> GetAllEnabledConsumerTypes()
        {
            lock (_manifestConsumerTypes)
            {
                if (_autoRegisterAdaptors && !_autoRegisterConsumerTypeAdaptorsDone)
                {
                    LoadLocalAdapters(ConsumerAssemblyNamePattern);

                    var adapterTypes = ScanAdaptors<IManifestConsumer>();
                    foreach (var adapterType in adapterTypes)
                    {
                        try
                        {
                            var type = typeof(DynamicManifestConsumerType<>).MakeGenericType(adapterType);
                            var type1 = (IManifestConsumerType)Activator.CreateInstance(type, new object[] { this });
                            Register(type1);
                        }
                        catch (Exception e)
                        {
                            Log.Error($"Failed to register {adapterType.Name}", e);
                        }
                    }

                    _autoRegisterConsumerTypeAdaptorsDone = true;
                }
            }

            lock (_manifestConsumerTypes)
            {
                // ToList runs under the lock and hands callers a snapshot that later registrations
                // cannot change.
                return _manifestConsumerTypes.ToList();
            }
        }

        public IEnumerable<IManifestConsumerTypeInformation> ManifestConsumerTypes => GetAllEnabledConsumerTypes();

        /// <summary>
        /// Matches Id or Name without regard to case by upper-casing both sides, so "sql" matches
        /// Id "SQL"; name must not be null. SingleOrDefault returns null when nothing matches and
        /// throws when more than one type matches.
        /// </summary>
        private IAssetType GetAssetTypeInternal(string name)
        {
            // if not done, probe the program's directory for assemblies named
            // GartaTro.AssetType.*.dll.  Load those assemblies so scanning can pick up the implementors.
            return
                GetAllEnabledAssetTypes()
                    .SingleOrDefault(
                        r =>
                            (r.Id.ToUpper() == name.ToUpper()
                            || r.Name.ToUpper() == name.ToUpper())
                                && !r.Accessibility.HasFlag(AssetTypeAccessibility.Disabled));
        }

        /// <summary>
        /// A type whose ContractSchema is null never matches, because the null-conditional gives
        /// null and configType is compared against that.
        /// </summary>
        private IAssetType GetAssetTypeInternal(Type configType)
        {
            // if not done, probe the program's directory for assemblies named
            // GartaTro.AssetType.*.dll.  Load those assemblies so scanning can pick up the implementors.
            return
                GetAllEnabledAssetTypes()
                    .SingleOrDefault(
                        r =>
                            r.ContractSchema?.ConfigClass == configType && !r.Accessibility.HasFlag(AssetTypeAccessibility.Disabled));
        }

        public IAssetTypeInformation GetAssetType(string name)
        {
            return GetAssetTypeInternal(name);
        }

        /// <summary>
        /// Uses the same case-insensitive Id-or-Name match as the asset lookup, over every
        /// registered consumer type.
        /// </summary>
        private IManifestConsumerType GetManifestConsumerTypeInternal(string name)
        {
            // if not done, probe the program's directory for assemblies named
            // GartaTro.Consumer.*.dll.  Load those assemblies so scanning can pick up the implementors.
            return GetAllEnabledConsumerTypes().SingleOrDefault(r => r.Id.ToUpper() == name.ToUpper() || r.Name.ToUpper() == name.ToUpper());
        }

        private IManifestConsumerType GetManifestConsumerTypeInternal(Type configType)
        {
            // if not done, probe the program's directory for assemblies named
            // GartaTro.Consumer.*.dll.  Load those assemblies so scanning can pick up the implementors.
            return GetAllEnabledConsumerTypes().SingleOrDefault(r => r.ContractSchema?.ConfigType == configType);
        }

        public IManifestConsumerTypeInformation GetManifestConsumerType(string name)
        {
            return GetManifestConsumerTypeInternal(name);
        }

        // Creates an IAssetAdaptor instance of the type named by the parameter "assetTypeName"
        public Task<IAssetAdaptor> MakeAssetConnection(string assetTypeName, JObject config, IProgress<double> progress, CancellationToken cancellationToken)
        {
            // The name is checked before the lookup, so the upper-casing comparison never receives
            // null.
            Enforce.NotNullOrWhitespace(assetTypeName, nameof(assetTypeName));
            Log.Debug($"Creating asset Connection instance for type {assetTypeName}...");

            // A one-step handler wraps the caller's progress, and its single step is what
            // MakeAsync receives in both branches.
            var progressInternal = new StepProgressHandlerDouble(progress, 1, Log);

            var assetType = GetAssetTypeInternal(assetTypeName);

            if (assetType == null)
            {
                // An unknown name raises MatchNotFoundException instead of returning null.
                throw new MatchNotFoundException($"Asset Type {assetTypeName} not found.");
            }
            else if (config == null || assetType.ContractSchema?.ConfigClass == null ||
                     assetType.ContractSchema?.ConfigClass == typeof(JObject))
            {
                // if that is the type the object is JObject. "Old Syle, Convert to proper type" 
                var task = assetType.MakeAsync<JObject>(config, progressInternal.NextStepProgress(), cancellationToken);
                return task;
            }
            else
            {
                // A serializer local to this call carries the SecureString and IP address
                // converters, so the process-wide DefaultSettings are left untouched.
                var serializerSettings = new JsonSerializerSettings()
                {
                    Converters = new List<JsonConverter>()
                    {
                        new SecureStringConverter(),
                        new IpAddressConverter(),
                    },
                };
                {
                    // The JSON config is deserialized into the type's declared ConfigClass; for
                    // example, a JObject whose keys match that class's properties becomes an
                    // instance with those values set. The raw JObject is used instead when config
                    // is null or when the type declares no class or declares JObject.
                    var jtype = config.ToObject(assetType.ContractSchema?.ConfigClass, JsonSerializer.Create(serializerSettings));
                    return assetType.MakeAsync<object>(jtype, progressInternal.NextStepProgress(), cancellationToken);
                }
            }
        }

        public Task<IAssetAdaptor> MakeAssetConnectionAsync<TConfig>(TConfig config, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(config, nameof(config));
            // A JObject is refused so that callers pass a typed config object; JSON configs go
            // through MakeAssetConnection.
            if (config is JObject)
            {
                throw new ArgumentException("Must use configuration type class");
            }

            Log.Debug($"Creating asset Connection instance for config type {typeof(TConfig).Name}...");

            // The lookup uses the compile-time TConfig, not the runtime type of config, so a
            // derived instance passed as its base type resolves through the base type.
            var assetType = GetAssetTypeInternal(typeof(TConfig));

            // Types flagged Internal are hidden from this typed path, while the name-based
            // MakeAssetConnection does not check that flag.
            if (assetType == null || assetType.Accessibility.HasFlag(AssetTypeAccessibility.Internal))
            {
                throw new ArgumentException($"Asset Type for config type {typeof(TConfig).Name} Not Found ");
            }

            // The caller's progress is passed through without the step wrapper.
            var task = assetType.MakeAsync<TConfig>(config, progress, cancellationToken);
            return task;
        }

        public Task<IManifestConsumer> MakeManifestConsumer(string manifestConsumerTypeName, JObject config, CancellationToken cancellationToken)
        {
            // A new Progress<double> with no handler attached is supplied, so progress reports go
            // nowhere.
            return MakeManifestConsumer(manifestConsumerTypeName, config, new Progress<double>(), cancellationToken);
        }

        public async Task<IManifestConsumer> MakeManifestConsumer(String manifestConsumerTypeName, JObject config, IProgress<double> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNullOrWhitespace(manifestConsumerTypeName, nameof(manifestConsumerTypeName));
            Log.Debug($"Creating new Manifest Consumer instance for {manifestConsumerTypeName}...");

            var consumerTypeFactory = GetManifestConsumerTypeInternal(manifestConsumerTypeName);

            if (consumerTypeFactory == null)
            {
                throw new MatchNotFoundException($"Consumer {manifestConsumerTypeName} was not found");
            }

            IManifestConsumer consumer;

            try
            {
                // The raw JObject is passed when the consumer declares no config type, declares
                // JObject, or when config is null. Otherwise ToObject converts the config with
                // default serializer settings, without the converters used for asset configs.
                if (consumerTypeFactory.ContractSchema?.ConfigType == null || consumerTypeFactory.ContractSchema?.ConfigType == typeof(JObject) ||
                    config == null)
                {
                    consumer = await consumerTypeFactory.MakeAsync<JObject>(config, new StepProgressHandlerDouble(progress, 1, Log).NextStepProgress(), cancellationToken);
                }
                else
                {
                    consumer = await consumerTypeFactory.MakeAsync<object>(config.ToObject(consumerTypeFactory.ContractSchema.ConfigType), new StepProgressHandlerDouble(progress, 1, Log).NextStepProgress(), cancellationToken);
                }
                // The default items are added inside the try, so a failure while adding them is
                // logged and rethrown just like a construction failure.
                await AddDefaultItemsToNewConsumer(consumer);
            }
            catch (TargetInvocationException e)
            {
                // We can't throw the TargetInvocationException, we have to unwrap that exception
                // so that the caller can correctly catch the Exception subclass thrown by the
                // adapter constructor

                Log.Error($"Failed to instantiate {manifestConsumerTypeName}", e.InnerException ?? e);
                // When there is no inner exception, the TargetInvocationException itself is
                // thrown.
                throw e.InnerException ?? e;
            }
            catch (Exception e)
            {
                Log.Error($"Failed to instantiate {manifestConsumerTypeName}", e);
                // Any other exception is rethrown with throw, which keeps its original stack
                // trace.
                throw;
            }

            return consumer;
        }

        /// <summary>
        /// Gives a new consumer a hostinfo.json blob holding the serialized ExecutionContext,
        /// followed by each existing log file. Both adds use CancellationToken.None, so the
        /// caller's token cannot cancel them.
        /// </summary>
        private async Task AddDefaultItemsToNewConsumer(IManifestConsumer consumer)
        {
            var hostInfo = new MemoryBlob(null, "hostinfo.json", EntryDataTypes.Json);
            await hostInfo.AddContent(JObject.FromObject(ExecutionContext));
            await consumer.Add(hostInfo, CancellationToken.None);

            // add all current log files to the consumer
            foreach (var file in Log.LogFiles)
            {
                // A log path that no longer exists is skipped, and a file that fails to add is
                // logged and skipped. A failure while adding hostinfo.json, by contrast, reaches
                // the caller.
                if (!File.Exists(file))
                    continue;
                try
                {
                    LocalFile logFile = new LocalFile(null, file, EntryDataTypes.Log);
                    await consumer.Add(logFile, CancellationToken.None);
                }
                catch (Exception e)
                {
                    Log.Error("Could not add current log file to consumer manifest", e);
                }
            }
        }

        public async Task<IManifestConsumer> MakeManifestConsumerAsync<TConfig>(TConfig config, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(config, "");
            if (config is JObject)
            {
                throw new ArgumentException("Must use Config class object to invoke this method");
            }
            // As in the asset case, the lookup key is the compile-time TConfig, but no Internal
            // check is made here.
            var consumerType = GetManifestConsumerTypeInternal(typeof(TConfig));

            if (consumerType == null)
            {
                throw new MatchNotFoundException($"Cannot find Manifest Consumer taking {typeof(TConfig).Name} for config");
            }

            Log.Debug($"Creating new Manifest Consumer instance for {consumerType.Name}...");

            try
            {
                // The caller's progress is passed straight through to MakeAsync.
                var consumer = await consumerType.MakeAsync<TConfig>(config, progress, cancellationToken);
                await AddDefaultItemsToNewConsumer(consumer);
                return consumer;
            }
            catch (TargetInvocationException e)
            {
                // We can't throw the TargetInvocationException, we have to unwrap that exception
                // so that the caller can correctly catch the Exception subclass thrown by the
                // adapter constructor

                Log.Error($"Failed to instantiate {consumerType.Name}", e.InnerException ?? e);
                throw e.InnerException ?? e;
            }
            catch (AggregateException e)
            {
                // AggregateException.InnerException is its first inner exception, so only that one
                // is logged and rethrown; any others are dropped.
                Log.Error($"Failed to instantiate {consumerType.Name}", e.InnerException ?? e);
                throw e.InnerException ?? e;
            }
            catch (Exception e)
            {
                Log.Error($"Failed to instantiate {consumerType.Name}", e);
                throw;
            }
        }

        public ITrace Log { get; }

        /// <summary>
        /// Contains configuration of the Collector Session.
        /// </summary>
        public JObject Config { get; }

        public IFeatureToggle Feature { get; }

        public IPlatformInfo ExecutionContext { get; }

        public IDataStore DataStore { get; }

        /// <summary>
        /// This is the filesystem or in-memory vault, as chosen by the local-storage toggle in the
        /// constructor.
        /// </summary>
        public ISecretsVault Secrets { get; }
    }

    /// <summary>
    /// Helper class to scan list of features from session configuration and match against the list of enabled features
    /// </summary>
    class SessionFeatureToggle : IFeatureToggle
    {
        /// <summary>
        /// A sorted set stores a feature listed twice only once, and EnabledFeatures returns the
        /// names in sorted order.
        /// </summary>
        private readonly SortedSet<string> _enabledFeatures = new SortedSet<string>();

        public SessionFeatureToggle(JObject sessionConfig)
        {
            // A null config leaves the set empty, so every IsEnabled call returns false.
            if (sessionConfig == null)
            {
                return;
            }

            // The EnabledFeatures string array takes precedence, and when it is present the
            // Feature array is ignored. If EnabledFeatures exists but is not an array, the Feature
            // form is tried instead.
            if (sessionConfig.ContainsKey("EnabledFeatures") && sessionConfig["EnabledFeatures"].Type == JTokenType.Array)
            {
                // Each element is cast to string, so ["A","B"] enables A and B.
                foreach (string feature in (JArray)sessionConfig["EnabledFeatures"])
                {
                    _enabledFeatures.Add(feature);
                }
            }
            else if (sessionConfig.ContainsKey("Feature") && sessionConfig["Feature"].Type == JTokenType.Array)
            {
                // fool proof support for features definition as array of objects of format {"@name":"some", "@enabled":true} 
                foreach (JObject feature in (JArray)sessionConfig["Feature"])
                {
                    // An entry is kept only when it has both keys and its @enabled value converts
                    // to true. For example,
                    // [{"@name":"A","@enabled":true},{"@name":"B","@enabled":false}] enables only
                    // A. Each element must be an object, because the foreach casts it to JObject.
                    if (feature.ContainsKey("@name") && feature.ContainsKey("@enabled") && feature["@enabled"].ToObject<bool>())
                    {
                        _enabledFeatures.Add((string)feature["@name"]);
                    }
                }
            }
        }

        /// <summary>
        /// The name is looked up exactly as given; it is not trimmed or otherwise normalised first.
        /// </summary>
        public bool IsEnabled(string featureName) => _enabledFeatures.Contains(featureName);

        /// <summary>
        /// Returns the live set rather than a copy.
        /// </summary>
        public IEnumerable<string> EnabledFeatures { get { return _enabledFeatures; } }
    }

}
