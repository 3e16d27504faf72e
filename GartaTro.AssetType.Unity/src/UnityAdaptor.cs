/*
 * Collects configuration data, and optionally performance archives, from a storage array over its
 * REST API, and passes them to a manifest consumer. InitializationCallback must run first: it
 * authenticates, reads basicSystemInfo, and stores the software version and an archive mode in the
 * shared _assetInfo that every later step reads. In ZIP and GZ modes, QueryAsync lists the recent
 * archives and stores them on _assetInfo. The configuration GatherAsync pages through 29 resource
 * types, using field lists chosen by version, and fills _collectionObject. The performance
 * overload runs that gather, filters the stored archives by time range and size, and downloads
 * each one as an entry. It then writes _collectionObject out as a single JSON entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GartaTro.AssetType.Unity.Config;
using GartaTro.AssetType.Unity.Exceptions;
using GartaTro.AssetType.Unity.Helpers;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;

namespace GartaTro.AssetType.Unity
{
    /// <summary>
    /// Adaptor for Unity.
    /// </summary>
    [AdaptorConfig("UNITY", "Unity", "GartaTro Collector asset type collector implementation for Unity", AdaptorFlag.None, null,
                   "{'ConfigClass':'GartaTro.AssetType.Unity.Config.UnityConfig, GartaTro.AssetType.Unity, Version=1.0.0.0', \r\n" +
                   "                       'GatherTypes':[\r\n" +
                   "                        {'GatherType':'configAndPerformance', 'OptionsClass':'GartaTro.AssetType.Unity.Config.UnityPerformanceOptions, GartaTro.AssetType.Unity, Version=1.0.0.0'},\r\n" +
                   "                        {'GatherType':'config', 'OptionsClass': null}\r\n" +
                   "                       ]\r\n" +
                   "                      }")]
    public class UnityAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// The config for Unity.
        /// </summary>
        private readonly UnityConfig _config;

        /// <summary>
        /// The connection for Unity.
        /// </summary>
        private IUnityConnector _connection;

        /// <summary>
        /// The asset information for Unity.
        /// </summary>
        private readonly UnityInformation _assetInfo;

        /// <summary>
        /// The date provider for Unity.
        /// </summary>
        private readonly IDateTimeProvider _dateProvider;

        /// <summary>
        /// The collection object for Unity.
        /// </summary>
        private readonly JObject _collectionObject;

        /// <summary>
        /// Gets or sets the selected start time by the user
        /// </summary>
        public DateTime SelectedStartTime
        {
            // GetSelectedArchives keeps an archive only if its StartTime ticks are at or after
            // this value. Nothing in this class assigns it, so the caller sets it before the
            // performance GatherAsync.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the selected end time by the user
        /// </summary>
        public DateTime SelectedEndTime
        {
            // This is an exclusive upper bound: an archive starting exactly at this time is
            // excluded. Raw ticks are compared, so DateTime.Kind is ignored. Archive times are
            // read as UTC in GetListOfArchives.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the selected time duration by the user
        /// </summary>
        public TimeSpan SelectedDuration
        {
            // Only the whole Days part is used, as the day count in the oversize error message. It
            // has no effect on which archives are chosen.
            get;
            set;
        }

        /// <summary>
        /// The basic system information.
        /// </summary>
        private UnityResponse basicSystemInfo { get; set; }

        /// <summary>
        /// These are display names for the two resources that GatherAsync fetches as mandatory
        /// (isOptional false). The error text for an empty result is built by indexing this map, so
        /// every resource called with isOptional false needs a key here.
        /// </summary>
        private static readonly Dictionary<string, string> _mandatoryResourceNameMap = new Dictionary<string, string> { { "storageResource", "Storage Resource" }, { "storageProcessor", "Storage Processor" } };

        /// <summary>
        /// Gets the bool value if toogle measure is enabled.
        /// </summary>
        private bool IsLimitFileSizeToggleEnabled => Session?.Feature?.IsEnabled("COLLECTOR_UNITY_SIZE_LIMIT") == true;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnityAdaptor"/> class.
        /// </summary>
        /// <param name="assetType">The asset type.</param>
        /// <param name="config">The config.</param>
        public UnityAdaptor(IAssetTypeInformation assetType, UnityConfig config)
            : base(assetType)
        {
            // Host, User and Password must be non-blank before any field is assigned. The
            // connector built below receives this same config.
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.Host, nameof(config.Host));
            Enforce.NotNullOrWhitespace(config.User, nameof(config.User));
            Enforce.NotNullOrWhitespace(config.Password, nameof(config.Password));

            _config = config;
            // In the final JSON, archive names are prefixed with this folder name followed by a
            // slash; see the Archives list in the performance GatherAsync.
            TargetFolder = "Collection";
            // The connector shares this adaptor's Trace and config, and it issues every HTTP
            // request the adaptor makes.
            _connection = new UnityConnector(Trace, config);
            // This info object starts empty. InitializationCallback fills Host, User, Version and
            // the archive mode, QueryAsync fills ArchiveFiles, and the configuration gather fills
            // SerialNumber.
            _assetInfo = new UnityInformation();
            _dateProvider = new DateTimeProvider();
            // This object builds up the UnityCollection and UnityArrayInfo sections across both
            // GatherAsync overloads. Only the performance overload serializes it and adds it to
            // the manifest.
            _collectionObject = new JObject();
            Trace.Info("New instance of UnityAdaptor created.");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnityAdaptor"/> class. This variant is only for unit testing.
        /// </summary>
        /// <param name="assetType">The asset type.</param>
        /// <param name="config">The config.</param>
        /// <param name="connector">The connector.</param>
        /// <param name="unityInformation">The Unity Information.</param>
        /// <param name="dateProvider">The date/time provider.</param>
        public UnityAdaptor(IAssetTypeInformation assetType, UnityConfig config, IUnityConnector connector, UnityInformation unityInformation, IDateTimeProvider dateProvider)
            : base(assetType)
        {
            // Unlike the first constructor, this one takes the connector, info object and date
            // provider as arguments. Only the connector is checked. unityInformation must be
            // non-null before InitializationCallback, and dateProvider before either GatherAsync,
            // since both are dereferenced there.
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.Host, nameof(config.Host));
            Enforce.NotNullOrWhitespace(config.User, nameof(config.User));
            Enforce.NotNullOrWhitespace(config.Password, nameof(config.Password));
            Enforce.NotNull(connector, nameof(connector));

            _config = config;
            TargetFolder = "Collection";
            _connection = connector;
            _assetInfo = unityInformation;
            _dateProvider = dateProvider;
            _collectionObject = new JObject();
            Trace.Info("New instance of UnityAdaptor created.");
        }

        /// <inheritdoc />
        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Trace.Info("Initializing Unity Adaptor...");
            // This is a two-step progress handler, but only its Complete call is used here. The
            // explicit 100 percent report below goes straight to progressReport.
            var progress = new StepProgressHandler(progressReport, 2, Trace);

            // Both constructors set the field, so this branch builds a fresh connector only if the
            // field has been cleared since construction.
            if (_connection == null)
            {
                _connection = new UnityConnector(Trace, _config);
            }

            // Host and User are copied so that the returned JObject describes the target. The
            // password is not copied into the info object.
            _assetInfo.Host = _config.Host;
            _assetInfo.User = _config.User;

            // Authentication runs before any data request this class makes. A failure here
            // propagates, and initialization stops before the version is read.
            await _connection.Authenticate("api/types/loginSessionInfo", progressReport, cancellationToken);
            Trace.Info("Connected to Unity array");

            Trace.Info("Getting basic system information...");
            // The response is kept in a property because the configuration GatherAsync later adds
            // its first entry's Content as UnityArrayInfo. The next statement parses
            // softwareVersion from it into Version and the archive mode.
            basicSystemInfo = await _connection.GetResponseAsync("api/types/basicSystemInfo/instances", progressReport, cancellationToken);
            (_assetInfo.Version, _assetInfo.CopyArchivesSelection) = GetSoftwareVersion(basicSystemInfo);

            Trace.Info("Unity Adaptor is initialized.");
            // Reports full progress with a localized resource string before closing the step
            // handler.
            progressReport?.Report(new ProgressDetails(Resources.Language.InitializationCallback_Connected, 100));
            progress.Complete();

            // The returned JObject is a snapshot of _assetInfo taken now. ArchiveFiles and
            // SerialNumber have not yet been filled by this class at this point.
            return JObject.FromObject(_assetInfo);
        }

        /// <summary>
        /// The custom command query async method to get archive information from the Unity.
        /// </summary>
        /// <param name="progress">The report on command progress.</param>
        /// <param name="cancellationToken">The report on cancellation.</param>
        /// <returns>Returns UnityArchivesInformation.</returns>
        public async Task<UnityArchivesInformation> QueryAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // The list stays empty in METRIC and UNKNOWN modes, so both times below fall back to
            // the current UTC time.
            List<ArchiveFileInfo> sortedArchiveFileInformation = new List<ArchiveFileInfo>();

            // Only ZIP and GZ modes request the archive list. GetListOfArchives throws on an empty
            // list, so in these modes the fallback to the current time is never used.
            if (_assetInfo.CopyArchivesSelection == UnityArchiveSelection.VALDAFEN_UNITY_API_ZIP || _assetInfo.CopyArchivesSelection == UnityArchiveSelection.VALDAFEN_UNITY_API_GZ)
            {
                sortedArchiveFileInformation = await GetListOfArchives(progress, cancellationToken);
            }

            Trace.Info("Requesting archive range...");

            // When no recent archives, need to use current time, to satisfy PSM requirement(end time > start time)
            DateTime archiveStartTime = sortedArchiveFileInformation.LastOrDefault()?.StartTime ?? DateTime.UtcNow;

            // The list arrives ordered by endTime descending, so the first entry is the newest and
            // the last is the oldest. Duration is the newest start minus the oldest start.
            // Example: oldest at 00:00 and newest at 05:00 gives 5 hours, and the buffer below
            // makes it 6. With no archives both sides read UtcNow at two moments, so the span is
            // near zero before the buffer.
            TimeSpan durationTimespan = (sortedArchiveFileInformation.FirstOrDefault()?.StartTime ?? DateTime.UtcNow) - archiveStartTime;

            // adding buffer to handle float to existing format issue.
            durationTimespan = durationTimespan.Add(TimeSpan.FromHours(1));

            // This holds the same value as the buffered durationTimespan and is returned as
            // ArchivesDuration.
            TimeSpan duration = TimeSpan.FromTicks(durationTimespan.Ticks);

            // Stored for the performance GatherAsync, which filters this list by SelectedStartTime
            // and SelectedEndTime. That step reads whatever ArchiveFiles holds, so QueryAsync
            // should run before it in ZIP and GZ modes.
            _assetInfo.ArchiveFiles = sortedArchiveFileInformation;

            Trace.Info($"Archives available from {archiveStartTime} for {duration.TotalHours} total hours");

            // The caller receives only the overall available range, not the individual archive
            // files.
            return new UnityArchivesInformation()
            {
                ArchivesStartTime = archiveStartTime,
                ArchivesDuration = duration
            };
        }

        /// <inheritdoc/>
        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Trace.Info("Collecting Configuration...");
            // A two-step handler that is completed at the end with the localized completion text.
            var progress = new StepProgressHandler(progressReport, 2, Trace);

            // Version is set by InitializationCallback and needs at least a major and a minor
            // part. For 5.2.0 this gives major 5 and minor 2. A non-numeric part parses to 0,
            // because TryParse leaves its out value at 0 on failure.
            var version = _assetInfo.Version.Split('.');
            int.TryParse(version[0], out int major);
            int.TryParse(version[1], out int minor);

            // Resources are fetched one after another, each with its own paged request loop. The
            // version numbers choose the field list, and a final argument of true means an empty
            // result is accepted.
            var alerts = await CallPaginationAPI("alert", cancellationToken, progressReport, major, minor, true);
            var battery = await CallPaginationAPI("battery", cancellationToken, progressReport, major, minor, true);
            var candidateSoftwareVersion = await CallPaginationAPI("candidateSoftwareVersion", cancellationToken, progressReport, major, minor, true);
            var dae = await CallPaginationAPI("dae", cancellationToken, progressReport, major, minor, true);
            var disks = await CallPaginationAPI("disk", cancellationToken, progressReport, major, minor, true);
            var dnsServers = await CallPaginationAPI("dnsServer", cancellationToken, progressReport, major, minor, true);
            var dpe = await CallPaginationAPI("dpe", cancellationToken, progressReport, major, minor, true);
            var encryption = await CallPaginationAPI("encryption", cancellationToken, progressReport, major, minor, true);
            var ethernetPorts = await CallPaginationAPI("ethernetPort", cancellationToken, progressReport, major, minor, true);
            var fans = await CallPaginationAPI("fan", cancellationToken, progressReport, major, minor, true);
            var fastCache = await CallPaginationAPI("fastCache", cancellationToken, progressReport, major, minor, true);
            var fcPorts = await CallPaginationAPI("fcPort", cancellationToken, progressReport, major, minor, true);
            var features = await CallPaginationAPI("feature", cancellationToken, progressReport, major, minor, true);
            var filesystem = await CallPaginationAPI("filesystem", cancellationToken, progressReport, major, minor, true);
            var hosts = await CallPaginationAPI("host", cancellationToken, progressReport, major, minor, true);
            var hostLuns = await CallPaginationAPI("hostLUN", cancellationToken, progressReport, major, minor, true);
            var ioModules = await CallPaginationAPI("ioModule", cancellationToken, progressReport, major, minor, true);
            var installedSoftwareVersion = await CallPaginationAPI("installedSoftwareVersion", cancellationToken, progressReport, major, minor, true);
            var luns = await CallPaginationAPI("lun", cancellationToken, progressReport, major, minor, true);
            var memoryModules = await CallPaginationAPI("memoryModule", cancellationToken, progressReport, major, minor, true);
            var powerSupply = await CallPaginationAPI("powerSupply", cancellationToken, progressReport, major, minor, true);
            var raidGroup = await CallPaginationAPI("raidGroup", cancellationToken, progressReport, major, minor, true);
            var serviceInfo = await CallPaginationAPI("serviceInfo", cancellationToken, progressReport, major, minor, true);
            var ssd = await CallPaginationAPI("ssd", cancellationToken, progressReport, major, minor, true);
            // storageProcessor is mandatory. An empty result throws UnityCollectorException, which
            // ends the whole gather before anything is added to _collectionObject.
            var storageProcessors = await CallPaginationAPI("storageProcessor", cancellationToken, progressReport, major, minor, false);
            var virtualVolumes = await CallPaginationAPI("virtualVolume", cancellationToken, progressReport, major, minor, true);
            var pool = await CallPaginationAPI("pool", cancellationToken, progressReport, major, minor, true);
            // storageResource is the second mandatory resource. Both mandatory names must be keys
            // of _mandatoryResourceNameMap.
            var storageResources = await CallPaginationAPI("storageResource", cancellationToken, progressReport, major, minor, false);
            var systemCapacity = await CallPaginationAPI("systemCapacity", cancellationToken, progressReport, major, minor, true);

            // The serial number comes from the first serviceInfo entry. It prefixes every archive
            // entry name and the JSON file name, which is why the performance overload runs this
            // gather before copying archives.
            _assetInfo.SerialNumber = GetSerialNumber(serviceInfo);

            // The consumer session's execution context supplies the collector, platform, host,
            // domain and OS fields.
            var platformInfo = consumer.Session.ExecutionContext;
            // Properties serialize in the order listed here. DurationSeconds is the time from
            // session creation to now, rounded to two decimals; for example, a session created
            // 90.456 seconds ago gives 90.46. The performance overload later overwrites this
            // value.
            var systemObj = new JObject()
        {
            { "Collector", platformInfo.Collector },
            { "CollectorPlatform", platformInfo.CollectorPlatform },
            { "Hostname", platformInfo.Host },
            { "Domain", platformInfo.Domain },
            { "os", platformInfo.OS },
            { "Timestamp", platformInfo.Timestamp.ToString("yyyy-MM-ddTHH:mm:ssK") },
            { "DurationSeconds", Math.Round((_dateProvider.GetDateTimeUtc().Subtract(consumer.Session.CreationTimestamp)).TotalSeconds, 2)},
            { "Version", 1 },
            { "alert", JToken.FromObject(alerts) },
            { "battery", JToken.FromObject(battery) },
            { "candidateSoftwareVersion", JToken.FromObject(candidateSoftwareVersion) },
            { "dae", JToken.FromObject(dae) },
            { "disk", JToken.FromObject(disks) },
            { "dnsServer", JToken.FromObject(dnsServers) },
            { "dpe", JToken.FromObject(dpe) },
            { "encryption", JToken.FromObject(encryption) },
            { "ethernetPort", JToken.FromObject(ethernetPorts) },
            { "fan", JToken.FromObject(fans) },
            { "fastCache", JToken.FromObject(fastCache) },
            { "fcPort", JToken.FromObject(fcPorts) },
            { "feature", JToken.FromObject(features) },
            { "filesystem", JToken.FromObject(filesystem) },
            { "host", JToken.FromObject(hosts) },
            { "hostLUN", JToken.FromObject(hostLuns) },
            { "ioModule", JToken.FromObject(ioModules) },
            { "installedSoftwareVersion", JToken.FromObject(installedSoftwareVersion) },
            { "lun", JToken.FromObject(luns) },
            { "memoryModule", JToken.FromObject(memoryModules) },
            { "pool", JToken.FromObject(pool) },
            { "powerSupply", JToken.FromObject(powerSupply) },
            { "raidGroup", JToken.FromObject(raidGroup) },
            { "serviceInfo", JToken.FromObject(serviceInfo) },
            { "ssd", JToken.FromObject(ssd) },
            { "storageResource", JToken.FromObject(storageResources) },
            { "systemCapacity", JToken.FromObject(systemCapacity) },
            { "storageProcessor", JToken.FromObject(storageProcessors) },
            { "virtualVolume", JToken.FromObject(virtualVolumes) },
        };

            // JObject.Add throws if the key already exists, so this overload can run only once per
            // adaptor instance.
            _collectionObject.Add("UnityCollection", systemObj);
            // basicSystemInfo is set by InitializationCallback. First needs at least one entry,
            // which GetSoftwareVersion has already required.
            _collectionObject.Add("UnityArrayInfo", basicSystemInfo.Entries.Select(e => e.Content).First());

            progress.Complete(Resources.Language.GatherAsync_Complete);

            Trace.Info("Configuration Collected successfully.");
        }

        /// <summary>
        /// The call pagination API method.
        /// </summary>
        /// <param name="resourceName">The resouce name.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="progressReport">The progress reporter.</param>
        /// <param name="major">The major value of software version.</param>
        /// <param name="minor">The minor value of software version.</param>
        /// <param name="isOptional">The bool isOptional value.</param>
        /// <returns>Return list of entries.</returns>
        private async Task<List<Entry>> CallPaginationAPI(string resourceName, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport, int major, int minor, bool isOptional = false)
        {
            // Any failure, including cancellation and the mandatory-resource check, is rethrown to
            // GatherAsync.
            try
            {
                Trace.Info($"Getting instances of {resourceName}…");

                List<Entry> result = new List<Entry>();
                // The field suffix is built once and appended to every page's query.
                string fields = GetFields(resourceName, major, minor);

                // Pages are numbered from 1 in the request.
                int page = 1;

                // MaxPage from the config bounds the loop: with MaxPage 3, at most pages 1 and 2
                // are requested.
                while (page < _config.MaxPage)
                {
                    // Example: resource disk, MaxPageSize 100 and page 2 give
                    // api/types/disk/instances?per_page=100&page=2&fields=health,... and so on.
                    var resource = $"api/types/{resourceName}/instances" +
                    $"?per_page={_config.MaxPageSize}&page={page}" + fields;
                    var response = await _connection.GetResponseAsync(resource, progressReport, cancellationToken, true);

                    // A null response ends paging and keeps the entries already gathered.
                    if (response == null) break;

                    List<Entry> entries = response.Entries;

                    if (entries == null) break;

                    result.AddRange(entries);

                    // A short page marks the last page. Example: with MaxPageSize 100 and 250
                    // items, pages return 100, 100 and 50, and the loop stops after page 3. With
                    // exactly 200 items, a third request returns an empty page, which also ends
                    // the loop.
                    if (entries.Count() < _config.MaxPageSize)
                    {
                        break;
                    }
                    else
                    {
                        page++;
                    }
                }

                // An empty result is allowed for optional resources. For mandatory ones it throws,
                // naming the resource from the map and lowercasing the name in its second mention.
                if (result.Count() == 0 && !isOptional)
                {
                    throw new UnityCollectorException(_mandatoryResourceNameMap[resourceName] + ' ' + "details are not returned within the data, mandatory to process your project. Please check with Unity Support the reason of not getting " + _mandatoryResourceNameMap[resourceName].ToLowerInvariant() + " output in response to this API.");
                }

                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The Get Fields method.
        /// </summary>
        /// <param name="resourceName">The resouce name.</param>
        /// <param name="major">The major value of software version.</param>
        /// <param name="minor">The minor value of software version.</param>
        /// <returns>Returns fields accordingly.</returns>
        private string GetFields(string resourceName, int major, int minor)
        {
            // Returns the &fields=... suffix for the query string. An unknown resource name gives
            // an empty string, so no fields parameter is sent.
            var fields = new StringBuilder();

            switch (resourceName)
            {
                // Each case appends a fixed list. Only pool, serviceInfo and storageResource
                // change their list with the version.
                case "alert":
                    fields.Append("&fields=timestamp,severity,component,message,description,resolution,isAcknowledged");
                    break;
                case "battery":
                    fields.Append("&fields=health,needsReplacement,slotNumber,name,manufacturer,model,firmwareVersion,emcPartNumber,emcSerialNumber,vendorPartNumber,vendorSerialNumber,parentStorageProcessor");
                    break;
                case "candidateSoftwareVersion":
                    fields.Append("&fields=version,revision,releaseDate,type");
                    break;
                case "dae":
                    fields.Append("&fields=health,needsReplacement,slotNumber,name,model,emcPartNumber,emcSerialNumber,vendorPartNumber,vendorSerialNumber,enclosureType,busId,driveTypes,currentPower,avgPower,maxPower,currentTemperature,avgTemperature,maxTemperature,currentSpeed,parentSystem,manufacturer");
                    break;
                case "disk":
                    fields.Append("&fields=health,needsReplacement,parent,slotNumber,busId,name,manufacturer,model,version,emcPartNumber,emcSerialNumber,tierType,diskGroup,rpm,isSED,pool,isInUse,isFastCacheInUse,size,rawSize,vendorSize,wwn,diskTechnology,parentDae,parentDpe,bank,bankSlotNumber,bankSlot");
                    break;
                case "dnsServer":
                    fields.Append("&fields=domain");
                    break;
                case "dpe":
                    fields.Append("&fields=health,needsReplacement,parent,slotNumber,name,manufacturer,model,emcPartNumber,emcSerialNumber,vendorPartNumber,vendorSerialNumber,enclosureType,busId,driveTypes,currentPower,avgPower,maxPower,currentTemperature,avgTemperature,maxTemperature,currentSpeed,parentSystem");
                    break;
                case "encryption":
                    fields.Append("&fields=encryptionMode,encryptionStatus,encryptionPercentage,keyManagerBackupKeyStatus");
                    break;
                case "ethernetPort":
                    fields.Append("&fields=health,storageProcessor,needsReplacement,name,portNumber,speed,connectorType,bond,isLinkUp");
                    break;
                case "fan":
                    fields.Append("&fields=health,needsReplacement,parent,slotNumber,name,manufacturer,model,emcPartNumber,emcSerialNumber,vendorPartNumber,vendorSerialNumber,parentDae,parentDpe");
                    break;
                case "fastCache":
                    fields.Append("&fields=sizeTotal,sizeFree,numberOfDisks");
                    break;
                case "fcPort":
                    fields.Append("&fields=health,parent,slotNumber,wwn,availableSpeeds,currentSpeed,requestedSpeed,connectorType,storageProcessor,needsReplacement,nPortId,name,parentIOModule,parentStorageProcessor");
                    break;
                case "feature":
                    fields.Append("&fields=name,state,reason,license");
                    break;
                case "filesystem":
                    fields.Append("&fields=health,name,description,type,sizeTotal,sizeUsed,sizeAllocated,isReadOnly,isThinEnabled,isCIFSSyncWritesEnabled,pool,isCIFSOpLocksEnabled,nasServer,isCIFSNotifyOnWriteEnabled,cifsNotifyOnChangeDirDepth,tieringPolicy,supportedProtocols,metadataSize,metadataSizeAllocated,perTierSizeUsed,snapsSize,snapsSizeAllocated,snapCount,isSMBCA,hostIOSize,cifsShare,nfsShare");
                    break;
                case "host":
                    fields.Append("&fields=name,description,type,osType,hostUUID,fcHostInitiators,iscsiHostInitiators,hostLUNs,datastores,nfsShareAccesses,hostVVolDatastore,vms");
                    break;
                case "hostLUN":
                    fields.Append("&fields=host,type,hlu,lun");
                    break;
                case "ioModule":
                    fields.Append("&fields=health,needsReplacement,parent,slotNumber,name,manufacturer,model,emcPartNumber,emcSerialNumber,vendorPartNumber,vendorSerialNumber,systemName,parentStorageProcessor");
                    break;
                case "installedSoftwareVersion":
                    fields.Append("&fields=version,revision,releaseDate,hotFixes,packageVersions");
                    break;
                case "lun":
                    fields.Append("&fields=health,name,description,type,sizeTotal,sizeUsed,sizeAllocated,perTierSizeUsed,isThinEnabled,storageResource,pool,wwn,defaultNode,isReplicationDestination,metadataSizeAllocated,snapsSize,snapsSizeAllocated,snapCount,metadataSize,isThinClone,familyCloneCount,familySnapCount");
                    break;
                case "memoryModule":
                    fields.Append("&fields=health,needsReplacement,parent,slotNumber,name,manufacturer,model,emcPartNumber,emcSerialNumber,vendorPartNumber,vendorSerialNumber,parentStorageProcessor,firmwareVersion,size,isInserted");
                    break;
                case "pool":
                    fields.Append("&fields=health,isAllFlash,isFASTCacheEnabled,name,description,raidType,sizeFree,sizeTotal,sizeUsed,sizeSubscribed,tiers,isEmpty,isHarvestEnabled,isSnapHarvestEnabled,metadataSizeSubscribed,nonBaseSizeSubscribed,nonBaseSizeUsed,snapSizeSubscribed,metadataSizeUsed,snapSizeUsed,tiers,type");
                    // Pool extras on 4.x: 4.1, 4.3 and 4.5 add the data-reduction fields; 4.2 and
                    // 4.3 add storageResourceType; every other 4.x minor adds sizePreallocated.
                    // Example: 4.3 gets both the data-reduction fields and storageResourceType,
                    // while 4.0 gets only sizePreallocated.
                    if (major == 4)
                    {
                        switch (minor)
                        {
                            case 1:
                            case 3:
                            case 5:
                                fields.Append(",dataReductionPercent,dataReductionRatio,dataReductionSizeSaved,hasDataReductionEnabledFs,hasDataReductionEnabledLuns");
                                break;
                            default:
                                break;

                        }
                        if (minor == 2 || minor == 3)
                        {
                            fields.Append(",storageResourceType");
                        }
                        else
                        {
                            fields.Append(",sizePreallocated");
                        }
                    }
                    else if (major == 5 && (minor == 0 || minor == 1 || minor == 2 || minor == 3))
                    {
                        // Versions 5.0 to 5.3 add the data-reduction fields and sizePreallocated.
                        // Version 5.4 and later, and any major other than 4 or 5, get only the
                        // base list.
                        fields.Append(",dataReductionPercent,dataReductionRatio,dataReductionSizeSaved,hasDataReductionEnabledFs,hasDataReductionEnabledLuns,sizePreallocated");
                    }
                    break;
                case "powerSupply":
                    fields.Append("&fields=health,needsReplacement,parent,slotNumber,name,manufacturer,model,firmwareVersion,emcPartNumber,emcSerialNumber,vendorPartNumber,vendorSerialNumber,parentDpe,parentDae");
                    break;
                case "raidGroup":
                    fields.Append("&fields=type,name,wwn,sizeTotal,tierType,pool,diskGroup,raidType,disks");
                    break;
                case "ssd":
                    fields.Append("&fields=health,needsReplacement,parent,slotNumber,name,manufacturer,model,firmwareVersion,emcPartNumber,emcSerialNumber,vendorPartNumber,vendorSerialNumber,parentStorageProcessor");
                    break;
                case "storageProcessor":
                    fields.Append("&fields=health,needsReplacement,parent,slotNumber,name,manufacturer,model,emcPartNumber,emcSerialNumber,vendorPartNumber,vendorSerialNumber,sasExpanderVersion,biosFirmwareRevision,postFirmwareRevision,memorySize,parentDpe");
                    break;
                case "virtualVolume":
                    fields.Append("&fields=health,name,vvolType,replicaType,parent,pool,capabilityProfile,policyProfileName,isCompliant,isThinEnabled,sizeTotal,sizeUsed,bindings,vmUUID,vm,vmDisk");
                    break;
                case "serviceInfo":
                    // esrsStatus is requested only below major 5. From major 5 on, the list omits
                    // it.
                    if (major < 5)
                    {
                        fields.Append("&fields=productName,productSerialNumber,systemUUID,isSSHEnabled,esrsStatus,sps");
                    }
                    else
                    {
                        fields.Append("&fields=productName,productSerialNumber,systemUUID,isSSHEnabled,sps");
                    }
                    break;
                case "storageResource":
                    fields.Append("&fields=id,name,type,sizeTotal,sizeUsed,sizeAllocated,metadataSize,metadataSizeAllocated,snapsSizeTotal,snapsSizeAllocated,isReplicationDestination,replicationType,familySizeAllocatedTotal,familyBaseStorageResource,originalParentStorageResource");
                    // storageResource extras depend on the exact minor version. 4.0, 4.4 and 4.6
                    // or later get nothing beyond the base list, and 4.5 gets the widest set,
                    // including syncReplicationType.
                    if (major == 4)
                    {
                        switch (minor)
                        {
                            case 1:
                                fields.Append(",advancedDedupStatus,dataReductionStatus,dataReductionSizeSaved,dataReductionPercent,dataReductionRatio,sizePreallocated,sizeAllocatedTotal,nonBaseSizeAllocated,nonBaseSize,snapCount");
                                break;
                            case 3:
                                fields.Append(",dataReductionStatus,dataReductionSizeSaved,dataReductionPercent,dataReductionRatio,snapCount");
                                break;
                            case 2:
                                fields.Append(",nonBaseSizeAllocated,nonBaseSize,snapCount");
                                break;
                            case 5:
                                fields.Append(",advancedDedupStatus,dataReductionStatus,dataReductionSizeSaved,dataReductionPercent,dataReductionRatio,sizePreallocated,sizeAllocatedTotal,syncReplicationType,nonBaseSizeAllocated,nonBaseSize,snapCount");
                                break;
                            default:
                                break;
                        }
                    }
                    else if (major == 5)
                    {
                        // On 5.x, 5.0 omits snapCount and 5.2 omits the nonBase and
                        // size-allocation fields. 5.4 or later gets only the base list.
                        switch (minor)
                        {
                            case 1:
                                fields.Append(",sizePreallocated,sizeAllocatedTotal,syncReplicationType,nonBaseSizeAllocated,nonBaseSize,snapCount,advancedDedupStatus,dataReductionStatus,dataReductionSizeSaved,dataReductionPercent,dataReductionRatio");
                                break;
                            case 2:
                                fields.Append(",snapCount,advancedDedupStatus,dataReductionStatus,dataReductionSizeSaved,dataReductionPercent,dataReductionRatio");
                                break;
                            case 3:
                                fields.Append(",sizeAllocatedTotal,sizePreallocated,advancedDedupStatus,dataReductionStatus,dataReductionSizeSaved,dataReductionPercent,dataReductionRatio,nonBaseSize,syncReplicationType,snapCount,nonBaseSizeAllocated");
                                break;
                            case 0:
                                fields.Append(",advancedDedupStatus,dataReductionStatus,dataReductionSizeSaved,dataReductionPercent,dataReductionRatio,nonBaseSizeAllocated,nonBaseSize");
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case "systemCapacity":
                    // systemCapacity uses the same list for every version.
                    fields.Append("&fields=id,sizeTotal,sizeUsed,sizeFree,sizePreallocated,dataReductionSizeSaved,dataReductionPercent,dataReductionRatio,sizeSubscribed,totalLogicalSize,thinSavingsRatio,snapsSavingsRatio,overallEfficiencyRatio");
                    break;
                default:
                    break;
            }
            return fields.ToString();
        }

        /// <summary>
        /// Returns the version of the Unity.
        /// </summary>
        /// <param name="basicInfo"></param>
        /// <returns>Tuple containing softwareVersion string and the Archive selection required acccording to it.</returns>
        private Tuple<string, UnityArchiveSelection> GetSoftwareVersion(UnityResponse basicInfo)
        {
            // The null-conditional chain makes a null response, null entries, an empty entry list
            // or a missing softwareVersion property all lead to the throw below.
            var result = basicInfo?.Entries?.FirstOrDefault()?.Content["softwareVersion"];

            if (result == null)
            {
                Trace.Error("Failed to retrive expected response from server. SoftwareVersion not available.");
                throw new UnityConnectorException($"Failed to retrive expected response from server. SoftwareVersion not available.");
            }

            // Reads the same token again, now known to exist. ToString on a string token gives its
            // plain text.
            var softwareVersion = basicInfo.Entries.First().Content["softwareVersion"].ToString();
            // Examples under the rule below: 4.5.1 gives major 4 and minor 5, so GZ; 4.3.0 gives
            // ZIP; 4.1.2 gives METRIC; 5.0.0 gives GZ; 3.x stays UNKNOWN.
            var strArrayVersion = softwareVersion.Split('.');

            int.TryParse(strArrayVersion[0], out int major);
            int.TryParse(strArrayVersion[1], out int minor);

            // UNKNOWN is the fallback for any major below 4, including an unparsable major that
            // TryParse leaves at 0.
            UnityArchiveSelection archiveSelection = UnityArchiveSelection.VALDAFEN_UNITY_UNKNOWN;

            // The archive mode is GZ for every major above 4. For 4.x, minors below 2 give METRIC,
            // minors 5 and above give GZ, and minors 2 to 4 give ZIP. Anything below 4 stays
            // UNKNOWN.
            if (major > 4)
            {
                archiveSelection = UnityArchiveSelection.VALDAFEN_UNITY_API_GZ;
            }
            else if (major == 4)
            {
                archiveSelection = (minor < 2 ? UnityArchiveSelection.VALDAFEN_UNITY_API_METRIC : (minor) >= 5 ? UnityArchiveSelection.VALDAFEN_UNITY_API_GZ : UnityArchiveSelection.VALDAFEN_UNITY_API_ZIP);
            }

            return new Tuple<string, UnityArchiveSelection>(softwareVersion, archiveSelection);
        }

        /// <summary>
        /// Reads productSerialNumber from the first serviceInfo entry. An empty list or a missing
        /// field throws UnityConnectorException, which stops the configuration gather.
        /// </summary>
        private string GetSerialNumber(List<Entry> serviceInfo)
        {
            if (serviceInfo == null || !serviceInfo.Any())
            {
                Trace.Error($"No serviceInfo data returned. Cannot find serial number!");
                throw new UnityConnectorException($"Failed to retrieve ServiceInfo data from server. Serial Number not available.");
            }

            // Both checks throw the same exception type, with separate messages for an empty list
            // and for a missing Content or serial field.
            if (serviceInfo?.FirstOrDefault()?.Content == null ||
                serviceInfo?.FirstOrDefault()?.Content["productSerialNumber"] == null)
            {
                Trace.Error($"Unexpedted serviceInfo data returned. Missing serial number!");
                throw new UnityConnectorException($"Unexpected ServiceInfo data returned from server. Serial Number is missing.");
            }

            // The token is known to be non-null here, so ToString returns its text.
            var result = serviceInfo.FirstOrDefault().Content["productSerialNumber"];

            return result.ToString();
        }

        /// <summary>
        /// Reads the archive file list from array using default API
        /// </summary>
        /// <param name="progressReport">The progress reporter.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>List of archive files info</returns>
        private async Task<List<ArchiveFileInfo>> GetListOfArchives(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Trace.Info("Getting list of recent archive files");
            // One request returns at most 168 archives, ordered newest endTime first. QueryAsync
            // relies on this descending order to take the oldest archive from the end of the list.
            // There is no paging, so older archives beyond that count are not listed.
            var resource = $"api/types/archive/instances?compact=true&visibility=Engineering&fields=name,startTime,endTime,size&with_entrycount=true&page=1&per_page=168&orderby=endTime%20DESC";
            var response = await _connection.GetResponseAsync(resource, progressReport, cancellationToken, true);

            // A null response, null entries or zero entries all throw, so QueryAsync never
            // receives an empty list in ZIP or GZ mode.
            if (response?.Entries?.Count() is null || response is null || response?.Entries?.Count() == 0)
            {
                var message = "Unexpected response from server for archive file list.";
                Trace.Error(message);
                throw new UnityCollectorException(message);
            }
            else
            {
                try
                {
                    // Each entry's Content is serialized back to indented JSON, logged in full,
                    // and then deserialized into ArchiveFileInfo with dates read as UTC.
                    var responseString = JsonConvert.SerializeObject(response.Entries.Select(x => x.Content).ToList(), Formatting.Indented);
                    Trace.Info(responseString);
                    return JsonConvert.DeserializeObject<List<ArchiveFileInfo>>(responseString, new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Utc });
                }
                catch (Exception)
                {
                    // Any parse failure is replaced by this single collector exception, and the
                    // original exception is not attached.
                    var message = "Unexpected response from server for archive file list. Invalid archive file info.";
                    Trace.Error(message);
                    throw new UnityCollectorException(message);
                }
            }
        }

        /// <summary>
        /// Reads a version next array which able to extract metrics archive file 
        /// </summary>
        /// <param name="availableArchives">The archive file list.</param>
        /// <returns>The archive file name.</returns>
        private List<ArchiveFileInfo> GetSelectedArchives(List<ArchiveFileInfo> availableArchives)
        {
            List<ArchiveFileInfo> filteredArchiveFileInfos;

            // Archive information collected from time 'archiveStartTime' to 'now'
            // We need to filter out the files with time range in selected time i.e. start time 'SelectedStartTime' till end time 'SelectedEndTime'
            var excludeList = availableArchives
                .Where(archive => archive.StartTime.Ticks < SelectedStartTime.Ticks || archive.StartTime.Ticks >= SelectedEndTime.Ticks)
                .ToList();

            // When fewer than two archives fall inside the range, the last two archives of the
            // excluded list are returned instead of the in-range ones. Example: 10 available and 9
            // excluded leaves 1 in range, so the two oldest excluded archives are returned, since
            // the list is newest first. With fewer than two excluded, Skip gets a zero or negative
            // count and returns them all.
            if (availableArchives.Count - excludeList.Count < 2)
            {
                Trace.Info($"Range exluded all archives, but not removing last two.");
                filteredArchiveFileInfos = excludeList.Skip(excludeList.Count - 2).ToList();
            }
            else
            {
                // Except returns a set, so any duplicate entries in the available list also
                // collapse to one.
                filteredArchiveFileInfos = availableArchives.Except(excludeList).ToList();
            }

            // This list is used only for logging which archives are not copied.
            var removedArchiveList = availableArchives.Except(filteredArchiveFileInfos).ToList();

            foreach (var archive in removedArchiveList)
            {
                Trace.Info($"Will not copy over archive file {archive.Name} as outside of selected range.");
            }

            // Each size is cast to long before summing, so the total is accumulated as a long.
            long totalSizeBytes = filteredArchiveFileInfos.Sum(x => (long)x.Size);

            // The size limit applies only when the feature flag is enabled; otherwise any total is
            // accepted.
            if (this.IsLimitFileSizeToggleEnabled)
            {
                string unityMaxPayload = null;

                // CustomSettings may supply the limit in whole GB. When the setting is absent or
                // empty, 5 is used. A non-numeric value makes Convert.ToUInt64 throw
                // FormatException.
                Session?.Config?.CustomSettings.TryGetValue("UnityMaxPayloadSizeGB", out unityMaxPayload);

                // Divides by 1024 cubed, so 2_147_483_648 bytes becomes 2.0.
                double totalSizeGB = totalSizeBytes / 1_073_741_824.00;
                var sizeLimitGb = !string.IsNullOrEmpty(unityMaxPayload) ? Convert.ToUInt64(unityMaxPayload) : 5;

                if (_assetInfo.CopyArchivesSelection == UnityArchiveSelection.VALDAFEN_UNITY_API_GZ)
                {
                    // In GZ mode the total is multiplied by 3.5 before comparison. Example: 2 GB
                    // of GZ archives counts as 7, which exceeds the default limit of 5.
                    totalSizeGB = totalSizeGB * 3.5;
                }

                // The comparison is strictly greater, so a total of exactly 5.0 against a limit of
                // 5 passes.
                if (totalSizeGB > sizeLimitGb)
                {
                    ulong dayCount = Convert.ToUInt64(this.SelectedDuration.Days);
                    var message = $"Total file size too large. Size GB - {Math.Round(totalSizeGB, 2)}, Day count - {dayCount}";
                    Trace.Error(message);
                    // The localized message receives the size and the limit formatted to two
                    // decimals, plus the whole-day count of SelectedDuration.
                    throw new UnityCollectorException(string.Format(Resources.Language.UnityTotalFileSizeTooBig, $"{totalSizeGB:0.00}", dayCount, $"{sizeLimitGb:0.00}"));
                }
            }

            return filteredArchiveFileInfos;
        }

        /// <summary>
        /// Gets archive file and add to manifest
        /// </summary>
        /// <param name="archiveFileInfos">The archive files to get metric information.</param>
        /// <param name="consumer">The manifest consumer.</param>
        /// <param name="progressReport">The progress reporter.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task result contains none.</returns>
        private async Task CopyArchives(List<ArchiveFileInfo> archiveFileInfos, IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            // Archives are downloaded one at a time, and each stream is disposed by its using
            // block before the next download starts.
            foreach (var archiveFileInfo in archiveFileInfos)
            {
                Trace.Info($"Downloading archive file {archiveFileInfo.Name}...");

                // The download path uses the archive Id. The same uri is recorded in the manifest
                // entry's attributes.
                var uri = $"/download/archive?ids={archiveFileInfo.Id}";
                using (var stream = await _connection.GetResponseStreamAsync(uri, progressReport, cancellationToken))
                {
                    // A missing stream skips that file with an error log instead of failing the
                    // gather.
                    if (stream == null)
                    {
                        Trace.Error($"Unity array did not return file - {archiveFileInfo.Name}. Ignoring..");
                        continue;
                    }
                    // GZ mode extracts the named member from the downloaded zip. ZIP mode stores
                    // the download unchanged with .zip appended to the name. CopyArchives is only
                    // called in these two modes, so no other branch is needed.
                    if (_assetInfo.CopyArchivesSelection == UnityArchiveSelection.VALDAFEN_UNITY_API_GZ)
                    {
                        var manifestEntry = await GetManifestEntryAbove4_5(stream, uri, archiveFileInfo.Name, EntryDataTypes.Gz, progressReport);
                        await consumer.Add(manifestEntry, cancellationToken);
                    }
                    else if (_assetInfo.CopyArchivesSelection == UnityArchiveSelection.VALDAFEN_UNITY_API_ZIP)
                    {
                        // The entry name is the serial number, then the archive name, then .zip.
                        // Example: serial ABC and archive arch give ABCarch.zip.
                        var manifestEntry = await GetManifestEntryBelow4_5(stream, uri, archiveFileInfo.Name + ".zip", EntryDataTypes.Zip, progressReport);
                        await consumer.Add(manifestEntry, cancellationToken);
                    }
                }
            }
        }

        /// <summary>
        /// Creates and returns an IManifestEntry for collected file below 4.5
        /// </summary>
        /// <param name="stream">The manifest stream to normalize.</param>
        /// <param name="uri">The uri for the manifest entry.</param>
        /// <param name="progressReport">The progress reporter.</param>
        /// <param name="name">Name of the file.</param>
        /// <param name="dataType">Type of data</param>
        /// <returns>The Manifest Entry.</returns>
        private async Task<IManifestEntry> GetManifestEntryBelow4_5(Stream stream, string uri, string name, IEntryDataType dataType, IProgress<IProgressDetails> progressReport)
        {
            // This is a two-step handler with only the saving step named. The stream is passed to
            // MakeManifestEntry unchanged.
            var progress = new StepProgressHandler(progressReport, 2, Trace);
            progress.NextStep("saving");
            // The serial number is placed directly before the name, with no separator.
            var manifestEntry = await MakeManifestEntry<TempFile>(_assetInfo.SerialNumber + name, dataType, stream);
            manifestEntry.Attributes["uri"] = uri;
            progress.Complete();

            return manifestEntry;
        }

        /// <summary>
        /// Unzip the file and then create and return an IManifestEntry for collected file from 4.5 above
        /// </summary>
        /// <param name="stream">The manifest stream to normalize.</param>
        /// <param name="uri">The uri for the manifest entry.</param>
        /// <param name="progressReport">The progress reporter.</param>
        /// <param name="name">Name of the file.</param>
        /// <param name="dataType">Type of data</param>
        /// <returns>The Manifest Entry.</returns>
        private async Task<IManifestEntry> GetManifestEntryAbove4_5(Stream stream, string uri, string name, IEntryDataType dataType, IProgress<IProgressDetails> progressReport)
        {
            var progress = new StepProgressHandler(progressReport, 2, Trace);

            Trace.Info($"Uncompression for archive.gz.zip file {name} - begin");

            // The zip stream is reduced to an in-memory copy of its first entry. That entry must
            // be named exactly name, ignoring case, or DecompressZipStream throws.
            var innerComressedFileStream = DecompressZipStream(stream, name);
            // Only the extracted copy is disposed here. The downloaded stream belongs to the using
            // block in CopyArchives.
            using (innerComressedFileStream)
            {
                progress.NextStep("saving");
                var manifestEntry = await MakeManifestEntry<TempFile>(_assetInfo.SerialNumber + name, dataType, innerComressedFileStream);
                manifestEntry.Attributes["uri"] = uri;
                progress.Complete();

                return manifestEntry;
            }
        }

        /// <summary>
        /// Decompress archive file and return collected file from 4.5 above
        /// </summary>
        /// <param name="compressedStream">The manifest compressed file stream.</param>
        /// <param name="targetFileName">Name of the file.</param>
        /// <returns>The Decompressed memory stream.</returns>
        private Stream DecompressZipStream(Stream compressedStream, string targetFileName)
        {
            string message;
            try
            {
                // Seeking to the start requires a seekable stream. A stream that cannot seek
                // throws here, and the catch below reports it as a failed ZIP open.
                compressedStream.Position = 0;

                using (var archive = new ZipInputStream(compressedStream))
                {
                    // Only the first entry is examined. If the wanted file is not first, execution
                    // falls through to the read-out error below.
                    var entry = archive.GetNextEntry();
                    if (entry != null && entry.Name.Equals(targetFileName, StringComparison.OrdinalIgnoreCase))
                    {
                        // The entry is copied into memory in 4096-byte chunks, so the whole
                        // extracted file is held in memory. The caller owns and disposes the
                        // returned stream.
                        var outerStream = new MemoryStream();
                        byte[] buffer = new byte[4096];
                        int len;

                        while ((len = archive.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            outerStream.Write(buffer, 0, len);
                        }

                        Trace.Info($"Extracted file - {targetFileName} of length - {outerStream.Length}");

                        return outerStream;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while opening or reading, including a corrupt archive, becomes one
                // collector exception that names the file.
                message = $"Failed to open the ZIP for the archive file - {targetFileName}.";
                Trace.Error(message);
                throw new UnityCollectorException(message);
            }

            // Reached when the zip has no entries or its first entry has a different name.
            message = $"Failed to read out the file - {targetFileName}.";
            Trace.Error(message);
            throw new UnityCollectorException(message);
        }

        /// <summary>
        /// The performance gather async method.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <param name="consumer">The consumer.</param>
        /// <param name="progressReport">The progress reporter.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task result contains none.</returns>
        public async Task GatherAsync(UnityPerformanceOptions options, IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Trace.Info("Collecting Configuration & Performance...");
            // A three-step handler that is completed at the end.
            var progress = new StepProgressHandler(progressReport, 3, Trace);
            // Stays null in METRIC and UNKNOWN modes, which leaves the Archives list below empty.
            List<ArchiveFileInfo> selectedArchives = null;

            // Runs the full configuration gather first. That fills SerialNumber and the
            // UnityCollection section, and both are needed below.
            await this.GatherAsync(consumer, progressReport, cancellationToken);

            // Archives are copied only in ZIP and GZ modes, taken from the list that QueryAsync
            // stored.
            if (_assetInfo.CopyArchivesSelection == UnityArchiveSelection.VALDAFEN_UNITY_API_ZIP || _assetInfo.CopyArchivesSelection == UnityArchiveSelection.VALDAFEN_UNITY_API_GZ)
            {
                Trace.Info($"Selected date range is {SelectedStartTime} - {SelectedEndTime}");
                // Can throw for an oversize selection before any download starts.
                selectedArchives = GetSelectedArchives(_assetInfo.ArchiveFiles);
                await CopyArchives(selectedArchives, consumer, progressReport, cancellationToken);
            }

            // Overwrites the DurationSeconds set by the configuration gather, so the value now
            // also covers the archive downloads.
            _collectionObject["UnityCollection"]["DurationSeconds"] = Math.Round((_dateProvider.GetDateTimeUtc().Subtract(consumer.Session.CreationTimestamp)).TotalSeconds, 2);

            // Each name is TargetFolder and a slash, followed by the serial number and archive
            // name; for example, Collection/ABCarch. When no archives were selected, this is an
            // empty array.
            _collectionObject["UnityCollection"]["Archives"] = JToken.FromObject(selectedArchives?.Select(x => new { Name = TargetFolder + "/" + _assetInfo.SerialNumber + x.Name, x.StartTime, x.EndTime }) ?? Enumerable.Empty<object>());

            // The whole collection, with UnityCollection, UnityArrayInfo and the Archives list,
            // becomes one JSON string.
            string jsonContent = JsonConvert.SerializeObject(_collectionObject);
            // Written as UnityCollection_ followed by the serial number and .json. This is the
            // last entry this gather adds.
            await consumer.Add(await MakeManifestEntry<TempFile>("UnityCollection_" + this._assetInfo.SerialNumber + ".json", EntryDataTypes.Json, jsonContent), cancellationToken);

            progress.Complete(Resources.Language.GatherAsync_Complete);

            Trace.Info("Configuration & Performance Collected successfully.");
        }
    }
}
