/*
 * Keeps session-wide registries of asset types and manifest consumer types, the factories that
 * build adaptors and consumers from them, and lazily created storage services. The first read of
 * either registry loads matching assembly files from the program folders. It then scans every
 * loaded assembly for concrete adaptor or consumer classes and wraps each one in a dynamic generic
 * type that is registered with the session. Lookups by name or by config class go through the
 * enabled-type getters, so any lookup can trigger that one-time scan. The factories resolve a type
 * and convert JObject configuration to the type's config class when one is declared. They then
 * create the instance, and each new consumer also receives a host info blob and the current log
 * files.
 */
using GartaTro.Collector.Common.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using GartaTro.Collector.Next.Interfaces;
using System.IO;
using Newtonsoft.Json.Linq;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json;
using System.Threading;
using GartaTro.Collector.Next.Exceptions;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.Manifest;
using GartaTro.Collector.Next.Common;

#nullable enable

namespace GartaTro.Collector.Next.Session
{
    /// <summary>
    /// Acts as the asset type and manifest consumer provider and as the session information source.
    /// Each registry list also serves as its own lock object.
    /// </summary>
    public class CollectorSession : RuntimeObjectBase,
         ICollectorSession
        ,IAssetTypeProvider
        ,IManifestConsumerProvider
        ,ICollectorSessionInformation

    {

        #region Components and init

        /// <summary>
        /// Set only after a scan loop finishes. An exception that escapes LoadLocalAdapters leaves
        /// the flag false, so the next read of the registry retries the whole scan.
        /// </summary>
        private bool _autoRegisterAssetTypeAdaptorsDone = false;
        private bool _autoRegisterConsumerTypeAdaptorsDone = false;

        public Telemetry.ITelemetryCollector Telemetry { get; }
        /// <summary>
        /// Readonly and initialised to true with no other assignment, so the first registry read
        /// always scans.
        /// </summary>
        private readonly bool _autoRegisterAdaptors = true;
        private readonly List<IAssetType> _assetTypes = new List<IAssetType>();
        private readonly List<IManifestConsumerType> _manifestConsumerTypes = new List<IManifestConsumerType>();

        private ISecretsVault? _secretsVault = null;
        private IDataStore? _dataStore = null;
        private readonly System.Security.SecureString? _vaultKey = null;

        /// <summary>
        /// Both patterns are passed to Directory.GetFiles, where the asterisk matches any run of
        /// characters in the file name.
        /// </summary>
        private const string ConsumerAssemblyNamePattern = "GartaTro.Consumer.*.dll";
        private const string AssetTypeAssemblyNamePattern = "GartaTro.AssetType.*.dll";
        /// <summary>
        /// When this feature name is in the enabled set at first access, DataStore and Secrets use
        /// filesystem implementations instead of in-memory ones.
        /// </summary>
        private const string FeatureToggleEnableLocalStorage = "10_21_32363_COLLECTOR_LOCALSTORAGE";

        /// <summary>
        /// Creating a new runtime session
        /// </summary>
        /// <param name="config">The configuration object of the Collector</param>
        /// <param name="traceLog">A logger object to send Log and tracing data into</param>
        public CollectorSession(IMetaConfiguration config, Collector.Common.Interfaces.ITrace? traceLog = default, Collector.Common.Interfaces.IPlatformInfo? platformInfo = default, Telemetry.ITelemetryCollector? telemetryCollector = default) : base("Session")
        {
            _vaultKey = null;
            // A null config is replaced by a default MetaConfiguration, so Config is never null
            // afterwards. The null-conditional on the next line therefore only guards a null
            // EnabledFeatures set.
            Config = config ?? new Common.MetaConfiguration();
            Feature = new SessionFeatureToggle(Config?.EnabledFeatures);
            // Without supplied platform info, the default labels the host with the executing
            // assembly's version, or with an empty version if it has none.
            ExecutionContext = platformInfo ?? new PlatformInfo($"Collector.Next - {Assembly.GetExecutingAssembly().GetName().Version?.ToString()}");
            // Log entries are tagged with the instance id from RuntimeObjectBase, so entries from
            // different sessions can be told apart.
            Log = new Collector.Common.Trace.ContextLogger(traceLog, base.InstanceId);
            // Without a collector, telemetry goes to VoidTelemetryCollector rather than leaving
            // the property null.
            Telemetry = telemetryCollector ?? new Collector.Telemetry.VoidTelemetryCollector();
            Log.Debug($"Collector Session Created. Config: {Config}") ;
        }

        #endregion Components and init

        #region Typesystem Scanning

        /// <summary>
        /// Iterator method, so none of this runs until the caller enumerates it; both callers do so
        /// inside their registry lock. It first collects exported types from all loaded assemblies,
        /// then yields each concrete class whose interface list, including inherited interfaces,
        /// contains TType exactly.
        /// </summary>
        private IEnumerable<Type> ScanAdaptors<TType>()
        {
            var types = new List<Type>();
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Dynamic assemblies are skipped because GetExportedTypes is not supported on
                // them.
                if (!a.IsDynamic)
                {
                    try
                    {
                        // An assembly whose types cannot be listed is logged and skipped, and the
                        // scan continues with the rest.
                        types.AddRange(a.GetExportedTypes());
                    }
                    catch (Exception ex)
                    {
                        Log.Warn("Failed to Load types from " + a.GetName().Name, ex);
                    }
                }
            }
            foreach (var type in types.ToArray())
            {
                var interfaces = type.GetInterfaces();
                foreach (Type currentInterface in interfaces)
                {
                    if (!type.IsAbstract && !type.IsInterface && currentInterface == typeof(TType))
                    {
                        yield return type;
                    }
                }
            }
        }

        /// <summary>
        /// Disabled types are dropped without a log entry. Any existing entry with the same Id or
        /// the same Name is replaced, so the last registration wins. SingleOrDefault throws
        /// InvalidOperationException when two entries match. For example, registering Id A with
        /// Name X throws while the list holds both (A, Y) and (B, X).
        /// </summary>
        public void Register(IAssetType assetType)
        {
            Enforce.NotNull(assetType, "assetType");
            // Names are compared with ==, so "abc" and "ABC" count as different and can both be
            // registered.
            if (assetType.Accessibility.HasFlag(AssetTypeAccessibility.Disabled)) return;

            lock (_assetTypes)
            {
                var existingMatch = _assetTypes.SingleOrDefault(r => r.Id == assetType.Id || r.Name == assetType.Name);
                if (existingMatch != null)
                {
                    Log.Warn("Conflicting asset type while registering " + assetType.Id + " - previous one is being removed");
                    _assetTypes.Remove(existingMatch);
                }
                Log.Debug("Adding asset type " + assetType.Id);
                _assetTypes.Add(assetType);
            }
        }
        /// <summary>
        /// Same replace-on-conflict rules as the asset type overload, applied to the consumer list
        /// under its own lock.
        /// </summary>
        public void Register(IManifestConsumerType consumerType)
        {
            Enforce.NotNull(consumerType, "consumerType");
            if (consumerType.Accessibility.HasFlag(ManifestConsumerTypeAccessibility.Disabled)) return;
            lock (_manifestConsumerTypes)
            {
                var existingMatch = _manifestConsumerTypes.SingleOrDefault(r => r.Id == consumerType.Id || r.Name == consumerType.Name);
                if (existingMatch != null)
                {
                    Log.Warn("Conflicting consumer type while registering " + consumerType.Id + " - previous one is being removed");
                    _manifestConsumerTypes.Remove(existingMatch);
                }
                Log.Debug("Adding manifest consumer type " + consumerType.Id);
                _manifestConsumerTypes.Add(consumerType);
            }
        }

        /// <summary>
        /// Converts the CodeBase URI into a local folder path; unescaping turns sequences such as
        /// %20 back into spaces. Returns null when there is no CodeBase.
        /// </summary>
        private static string? AssemblyDirectory
        {
            get
            {
                string? codeBase = Assembly.GetExecutingAssembly().CodeBase;
                if (string.IsNullOrEmpty(codeBase))
                    return null;

                UriBuilder uri = new UriBuilder(codeBase!);
                return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            }
        }
        /// <summary>
        /// Loads every assembly file matching the pattern from up to two folders, so the following
        /// scan can see the types inside them. A file that fails to load is logged and skipped, but
        /// an exception from listing a folder is not caught here.
        /// </summary>
        private void LoadLocalAdapters(string filePattern)
        {
            // Add the program's base directory (not the working directory) to the search path
            var curr = Path.GetDirectoryName(AppContext.BaseDirectory)!;

            // Uses the entry assembly's folder when an entry assembly exists, otherwise the folder
            // of the assembly containing this class.
            var currAssem = Assembly.GetEntryAssembly() != null 
                ? Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location ?? ".")
                : Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            
            // The entry or executing assembly folder is searched first, then the program's
            // base directory. When they are the same, only one entry is kept so files are not
            // loaded twice.
            var pathsToExplore = curr != currAssem
                && !string.IsNullOrWhiteSpace(currAssem)
                ? new[] { currAssem!, curr }
                : new[] { curr };
            foreach (var folder in pathsToExplore)
            {
                // Only the top folder is searched, so adaptor assemblies in subfolders are not
                // picked up.
                foreach (var file in Directory.GetFiles(folder, filePattern, SearchOption.TopDirectoryOnly))
                {
                    try
                    {
                        Assembly.LoadFrom(file);
                        Log.Debug($"{file} Loaded.");
                    }
                    catch (Exception ex)
                    {
                        Log.Warn("Failed to load assembly " + file, ex);
                    }
                }
            }
        }
        #endregion Typesystem Scanning

        #region IAssetTypeProvider

        /// <summary>
        /// The first call loads and scans adaptor assemblies and registers a wrapper per adaptor.
        /// Later calls only filter the list. Register is called while this thread already holds the
        /// same lock, which works because Monitor locks are re-entrant for the owning thread.
        /// </summary>
        private IEnumerable<IAssetType> GetAllEnabledAssetTypes()
        {
            lock (_assetTypes)
            {
                if (_autoRegisterAdaptors && !_autoRegisterAssetTypeAdaptorsDone)
                {
                    // Automatically load assembly files
                    LoadLocalAdapters(AssetTypeAssemblyNamePattern);
                    // Scan types
                    foreach (var type in ScanAdaptors<IAssetAdaptor>())
                    {
                        try
                        {
                            // Builds DynamicAssetType closed over the adaptor class and constructs
                            // it with this session as the argument. A failure for one class is
                            // logged, and the remaining classes are still registered.
                            var dynType = typeof(AssetType.DynamicAssetType<>).MakeGenericType(type);
                            Register((IAssetType)Activator.CreateInstance(dynType, this)!);
                        }
                        catch (Exception ex)
                        {
                            Log.Error("Failed to register " + type.Name, ex);
                        }
                    }
                    _autoRegisterAssetTypeAdaptorsDone = true;
                }
                // FindAll runs inside the lock, so Register calls on other threads cannot change
                // the list while it is being copied. Only types carrying the Enabled flag are
                // returned, so a type with neither Enabled nor Disabled is registered but never
                // returned.
                return _assetTypes.FindAll(at => at.Accessibility.HasFlag(AssetTypeAccessibility.Enabled));
            }
        }
        /// <summary>
        /// Each read runs the getter, so it may trigger the first scan and always returns a new
        /// filtered copy.
        /// </summary>
        public IEnumerable<IAssetTypeInformation> AssetTypes => GetAllEnabledAssetTypes();

        /// <summary>
        /// Follows the same one-time load, scan and register sequence as the asset type getter,
        /// using the consumer file pattern and DynamicManifestConsumerType.
        /// </summary>
        private IEnumerable<IManifestConsumerType> GetAllEnabledConsumerTypes()
        {
            lock (_manifestConsumerTypes)
            {
                if (_autoRegisterAdaptors && !_autoRegisterConsumerTypeAdaptorsDone)
                {
                    // Automatically load assembly files
                    LoadLocalAdapters(ConsumerAssemblyNamePattern);
                    // Scan types
                    foreach (var type in ScanAdaptors<IManifestConsumer>())
                    {
                        try
                        {
                            var dynType = typeof(ManifestConsumer.DynamicManifestConsumerType<>).MakeGenericType(type);
                            Register((IManifestConsumerType)Activator.CreateInstance(dynType, this)!);
                        }
                        catch (Exception ex)
                        {
                            Log.Error("Failed to register " + type.Name, ex);
                        }
                    }
                    _autoRegisterConsumerTypeAdaptorsDone = true;
                }
            }
            // Unlike asset types, the list is not filtered; a copy taken under the lock is
            // returned, so Register on another thread cannot change it while it is enumerated.
            lock (_manifestConsumerTypes)
            {
                return _manifestConsumerTypes.ToList();
            }
        }

        /// <summary>
        /// Despite the getter's name, this list includes every registered consumer type. Register
        /// has already dropped the ones flagged Disabled.
        /// </summary>
        public IEnumerable<IManifestConsumerTypeInformation> ManifestConsumerTypes => GetAllEnabledConsumerTypes();

        /// <summary>
        /// Matches Id or Name ignoring case with the current culture. Because Register compares
        /// names case-sensitively, "abc" and "ABC" can coexist, and looking up either one makes
        /// SingleOrDefault throw.
        /// </summary>
        private IAssetType? GetAssetTypeInternal(string name)
        {
            return GetAllEnabledAssetTypes().SingleOrDefault(r => (string.Equals(r.Id, name, StringComparison.CurrentCultureIgnoreCase) || string.Equals(r.Name, name, StringComparison.CurrentCultureIgnoreCase))
                && !r.Accessibility.HasFlag(AssetTypeAccessibility.Disabled));
        }
        /// <summary>
        /// Compares the exact config class, so an instance of a subclass of a registered config
        /// class finds no match.
        /// </summary>
        private IAssetType? GetAssetTypeInternal(Type configType)
        {
            return GetAllEnabledAssetTypes().SingleOrDefault(r => r.ContractSchema?.ConfigClass == configType
                && !r.Accessibility.HasFlag(AssetTypeAccessibility.Disabled));
        }
        public IAssetTypeInformation? GetAssetType(string name) => GetAssetTypeInternal(name);

        /// <summary>
        /// Uppercases both sides with the current culture before comparing. As with asset types,
        /// two consumers whose names differ only in case make this throw.
        /// </summary>
        private IManifestConsumerType? GetManifestConsumerTypeInternal(string name)
        {
            return GetAllEnabledConsumerTypes().SingleOrDefault(r => r.Id.ToUpper() == name.ToUpper() || r.Name.ToUpper() == name.ToUpper());
        }
        /// <summary>
        /// Also matches only the exact config type.
        /// </summary>
        private IManifestConsumerType? GetManifestConsumerTypeInternal(Type configType)
        {
            return GetAllEnabledConsumerTypes().SingleOrDefault(r => r.ContractSchema?.ConfigType == configType);
        }
        public IManifestConsumerTypeInformation? GetManifestConsumerType(string name) => GetManifestConsumerTypeInternal(name);

        /// <summary>
        /// Creates an Asset Connection Adaptor instance according to the give type name and configuration - based on the session registry
        /// </summary>
        /// <param name="assetTypeName">AssetType name as registererd in the registry</param>
        /// <param name="config">Config Object in the form of JSON.Linq.JObject</param>
        /// <param name="progress"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>An instance of IAssetAdaptor</returns>
        public Task<IAssetAdaptor> MakeAssetConnection(string assetTypeName, JObject config, IProgress<double> progress, CancellationToken cancellationToken)
        {
            // A null, empty or whitespace type name is rejected before any lookup. An unknown name
            // throws MatchNotFoundException.
            Enforce.NotNullOrWhitespace(assetTypeName, nameof(assetTypeName));
            Log.Debug($"Creating asset Connection instance for type {assetTypeName}...");
            // A one-step progress wrapper, so the single step handed to MakeAsync covers the whole
            // creation.
            var p = new StepProgressHandlerDouble(progress, 1, Log);
            var assetType = GetAssetTypeInternal(assetTypeName) ?? throw new MatchNotFoundException($"Asset Type {assetTypeName} not found.");

            // The JObject, or null, is passed through unchanged when the type declares no config
            // class or expects JObject itself. Any other config class gets a converted object.
            if (config == null || assetType.ContractSchema?.ConfigClass == null || assetType.ContractSchema?.ConfigClass == typeof(JObject))
            {
                return assetType.MakeAsync(config, p.NextStepProgress(), cancellationToken);
            }
            else
            {
                // A serializer local to this call carries the converters, so the process-wide
                // DefaultSettings are left untouched.
                var serializer = JsonSerializer.Create(new JsonSerializerSettings()
                {
                    Converters = new List<JsonConverter> { new SecureStringConverter(), new IpAddressConverter(), new Newtonsoft.Json.Converters.StringEnumConverter() }
                });
                // Conversion errors from ToObject propagate to the caller before MakeAsync is
                // called.
                return assetType.MakeAsync(config.ToObject(assetType.ContractSchema!.ConfigClass!, serializer), p.NextStepProgress(), cancellationToken);
            }
        }
        /// <summary>
        /// Resolves the asset type from the runtime type of config. Types flagged Internal are
        /// hidden from this path, although the name-based overload can still reach them. Both a
        /// missing match and an Internal one throw ArgumentException, not MatchNotFoundException.
        /// </summary>
        public Task<IAssetAdaptor> MakeAssetConnectionAsync<TConfig>(TConfig config, IProgress<IProgressDetails>? progress = null, CancellationToken cancellationToken = default)
        {
            Enforce.NotNull(config, "config");
            if (config is JObject)
            {
                throw new ArgumentException("Must use configuration type class");
            }
            Log.Debug($"Creating asset Connection instance for config type {config!.GetType().Name}...");
            var assetType = GetAssetTypeInternal(config.GetType());
            if (assetType == null || assetType.Accessibility.HasFlag(AssetTypeAccessibility.Internal))
                throw new ArgumentException("Asset Type for config type " + config.GetType().Name + " Not Found ");
            return assetType.MakeAsync(config, progress, cancellationToken);
        }

        /// <summary>
        /// Creates an Manifest Consumer instance according to the give type name and configuration - based on the session registry
        /// </summary>
        /// <param name="manifestConsumerTypeName">Consumer Name as registererd in the registry</param>
        /// <param name="config">Config Object in the form of JSON.Linq.JObject</param>
        /// <param name="cancellationToken"></param>
        /// <returns>An instance of IManifestConsumer</returns>
        public Task<IManifestConsumer> MakeManifestConsumer(string manifestConsumerTypeName, JObject config, CancellationToken cancellationToken)
        {
            // A Progress<double> with no handler is supplied, so progress reports from this
            // overload go nowhere.
            return MakeManifestConsumer(manifestConsumerTypeName, config, new Progress<double>(), cancellationToken);
        }
        /// <summary>
        /// Resolves the consumer by name, converts config when the type declares a non-JObject
        /// config type, creates it and then adds the default manifest items. Failures are logged
        /// before being rethrown.
        /// </summary>
        public async Task<IManifestConsumer> MakeManifestConsumer(string manifestConsumerTypeName, JObject config,
            IProgress<double> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNullOrWhitespace(manifestConsumerTypeName, nameof(manifestConsumerTypeName));
            Log.Debug($"Creating new Manifest Consumer instance for {manifestConsumerTypeName}...");
            var consumerType = GetManifestConsumerTypeInternal(manifestConsumerTypeName) ?? throw new MatchNotFoundException($"Consumer {manifestConsumerTypeName} was not found");
            try
            {
                IManifestConsumer consumer;
                if (consumerType.ContractSchema?.ConfigType == null || consumerType.ContractSchema?.ConfigType == typeof(JObject) || config == null)
                {
                    consumer = await consumerType.MakeAsync(config, new StepProgressHandlerDouble(progress, 1, Log).NextStepProgress(), cancellationToken);
                }
                else
                {
                    // ToObject is called without the custom serializer used for asset configs, so
                    // the SecureString, IP address and string-enum converters are not applied
                    // here.
                    consumer = await consumerType.MakeAsync(config.ToObject(consumerType.ContractSchema!.ConfigType!), new StepProgressHandlerDouble(progress, 1, Log).NextStepProgress(), cancellationToken);
                }
                // Default items are added before the consumer is returned. A failure while adding
                // them goes to the catch blocks below and fails the whole call.
                await AddDefaultItemsToNewConsumer(consumer);
                return consumer;
            }
            catch (TargetInvocationException ex)
            {
                Log.Error("Failed to instantiate " + manifestConsumerTypeName, ex.InnerException ?? ex);
                throw ex.InnerException ?? ex;
            }
            catch (Exception ex)
            {
                Log.Error("Failed to instantiate " + manifestConsumerTypeName, ex);
                throw;
            }
        }

        /// <summary>
        /// Adds hostinfo.json, serialized from ExecutionContext, and then every log file that
        /// currently exists. CancellationToken.None is used, so the caller's token cannot cancel
        /// these adds.
        /// </summary>
        private async Task AddDefaultItemsToNewConsumer(IManifestConsumer consumer)
        {
            var hostInfo = new MemoryBlob(null, "hostinfo.json", EntryDataTypes.Json);
            await hostInfo.AddContent(JObject.FromObject(ExecutionContext));
            await consumer.Add(hostInfo, CancellationToken.None);
            foreach (var lf in Log.LogFiles)
            {
                if (File.Exists(lf))
                {
                    try
                    {
                        // A log file that cannot be added is logged and skipped. A failure adding
                        // hostinfo.json is not caught and propagates to the factory method.
                        await consumer.Add(new LocalFile(null, lf, Manifest.EntryDataTypes.Log), CancellationToken.None);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Could not add current log file to consumer manifest", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Typed counterpart of MakeManifestConsumer. The consumer type is resolved from the
        /// runtime type of config, and the caller's progress is passed straight to MakeAsync
        /// without a step wrapper.
        /// </summary>
        public async Task<IManifestConsumer> MakeManifestConsumerAsync<TConfig>(TConfig config, IProgress<IProgressDetails>? progress = null, CancellationToken cancellationToken = default)
        {
            Enforce.NotNull(config, "");
            if (config is JObject)
            {
                throw new ArgumentException("Must use Config class object to invoke this method");
            }

            var consumerType = GetManifestConsumerTypeInternal(config!.GetType());
            if (consumerType == null)
            {
                throw new MatchNotFoundException($"Cannot find Manifest Consumer taking {config.GetType().Name} for config");
            }
            Log.Debug($"Creating new Manifest Consumer instance for {consumerType.Name}...");
            try
            {
                var consumer = await consumerType.MakeAsync(config, progress, cancellationToken);
                await AddDefaultItemsToNewConsumer(consumer);
                return consumer;
            }
            catch (TargetInvocationException ex)
            {
                Log.Error("Failed to instantiate " + consumerType.Name, ex.InnerException ?? ex);
                throw ex.InnerException ?? ex;
            }
            catch (AggregateException ex)
            {
                Log.Error("Failed to instantiate " + consumerType.Name, ex.InnerException ?? ex);
                throw ex.InnerException ?? ex;
            }
            catch (Exception ex)
            {
                Log.Error("Failed to instantiate " + consumerType.Name, ex);
                throw;
            }
        }

        #endregion IAssetTypeProvider

        #region ISession

        public Collector.Common.Interfaces.ITrace Log { get; }
        public IMetaConfiguration Config { get; }
        /// <summary>
        /// Gets the Features 
        /// </summary>
        public IFeatureToggle Feature { get; }
        public Collector.Common.Interfaces.IPlatformInfo ExecutionContext { get; }

        /// <summary>
        /// Created on first read, and the toggle is checked only then, so enabling or disabling the
        /// feature afterwards does not switch implementations. Secrets below follows the same
        /// pattern, passing _vaultKey to the filesystem vault.
        /// </summary>
        public IDataStore DataStore => _dataStore ?? (_dataStore = Feature.IsEnabled(FeatureToggleEnableLocalStorage)
            ? new DataStorage.FilesystemDataStore(this)
            : (IDataStore)new DataStorage.InMemoryDataStore(this));
        /// <summary>
        /// A mechanism to preserve meta data between sessions where sensitive data
        /// may be evolved.
        /// </summary>
        public ISecretsVault Secrets => _secretsVault ?? (_secretsVault = Feature.IsEnabled(FeatureToggleEnableLocalStorage)
            ? new SecretsVault.FilesystemSecretsVault(this, _vaultKey)
            : (ISecretsVault)new SecretsVault.InMemorySecretsVault(this));
        #endregion ISession

    }

    /// <summary>
    /// Wraps the set passed in rather than copying it, so Enable and Disable change the
    /// configuration's EnabledFeatures set as well. With a null set, a private empty SortedSet is
    /// used instead.
    /// </summary>
    internal class SessionFeatureToggle : IFeatureToggle
    {
        readonly System.Collections.Generic.ISet<string> _enabledFeatures = new System.Collections.Generic.SortedSet<string> { };
        public SessionFeatureToggle(System.Collections.Generic.ISet<string>? toggles)
        {
            if (toggles == null) return;
            _enabledFeatures = toggles;
        }
        /// <summary>
        /// Lookup uses the set's own comparer. The default SortedSet comparer is ordinal, so
        /// feature names must match case exactly.
        /// </summary>
        public bool IsEnabled(string featureName) => _enabledFeatures.Contains(featureName);
        /// <summary>
        /// Returns false when the feature was already enabled; Disable likewise returns false when
        /// it was not enabled.
        /// </summary>
        public bool Enable(string featureName) => _enabledFeatures.Add(featureName);
        public bool Disable(string featureName) => _enabledFeatures.Remove(featureName);
        public System.Collections.Generic.IEnumerable<string> EnabledFeatures => _enabledFeatures;
    }
}
