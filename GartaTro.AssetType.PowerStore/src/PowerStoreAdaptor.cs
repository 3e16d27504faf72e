/*
 * Collects a storage array's data over its REST API and turns it into manifest entries.
 * InitializationCallback reads the installed software version and the appliance list, rejects
 * majors above 4, and returns both as the Information object. GatherAsync and GatherPerformance
 * later read that object back to decide which version-specific resources to fetch. Inventory
 * resources are downloaded page by page with offset and limit values taken from RecordsLimit,
 * until the connector marks a page complete. Performance collection posts metric requests,
 * downloads the metrics archives the array names, and fails unless one of them holds cluster
 * performance rows.
 */
using GartaTro.AssetType.PowerStore.Config;
using GartaTro.AssetType.PowerStore.Helper;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace GartaTro.AssetType.PowerStore
{
    /// <summary>
    /// PowerStore - Asset Adaptor
    /// </summary>
    [AdaptorConfig("POWERSTORE", "PowerStore", "PowerStore Collector",
        gatherTypes: @"{'ConfigClass':'GartaTro.AssetType.PowerStore.Config.PowerStoreConfig, GartaTro.AssetType.PowerStore, Version=1.0.0.0', 
                       'GatherTypes':[
                        {'GatherType':'config', 'OptionsClass':null}
                       ]
                      }")]
    public class PowerStoreAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Host, Username and Password are checked for null in the constructors before anything
        /// else uses them; MaxRecordsPerRequest feeds RecordsLimit.
        /// </summary>
        private readonly PowerStoreConfig _config;
        /// <summary>
        /// Every GET and POST goes through this connector. It returns a response stream plus an
        /// IsComplete flag that the paging loops use as their stop condition.
        /// </summary>
        private readonly IPowerStoreConnector _restClient;

        /// <summary>
        /// Highest major release that IsSupportedVersion accepts. A 5.x array fails initialization
        /// with a message built from this value plus one.
        /// </summary>
        private const int MaxMajorVersionSupported = 4;

        /// <summary>
        /// Page size for every paged request, clamped to 1..10,000: a configured 0 gives 1, 500
        /// stays 500, and 50,000 gives 10,000. Offsets are page * RecordsLimit, so with 500 the
        /// third page (page 2) starts at offset 1000.
        /// </summary>
        private uint RecordsLimit => Math.Max(1, Math.Min(10_000, _config.MaxRecordsPerRequest));

        /// <summary>
        /// Initializes a new instance of the <see cref="PowerStoreAdaptor"/> class.
        /// </summary>
        /// <param name="assetType">Type of the asset the adaptor will connect to.</param>
        /// <param name="configuration">A  <see cref="PowerStoreConfig" /> containing the configuration.</param>
        /// <param name="restClient">An optional instance for our <see cref="IPowerStoreConnector"/> implementation we need.</param>
        /// <exception cref="ArgumentNullException"><para>configuration</para> is missing.</exception>
        public PowerStoreAdaptor(IAssetType assetType, PowerStoreConfig configuration, IPowerStoreConnector restClient) : base(assetType)
        {
            Enforce.NotNull(assetType, nameof(assetType));
            Enforce.NotNull(configuration, nameof(configuration));

            _config = configuration;

            Enforce.NotNull(_config.Host, nameof(_config.Host));
            Enforce.NotNull(_config.Username, nameof(_config.Username));
            Enforce.NotNull(_config.Password, nameof(_config.Password));

            // When no connector is passed, one is built from the shared Trace and this
            // configuration.
            _restClient = restClient ?? new PowerStoreConnector(Trace, _config);

            // _manifestTargetFolder has a field initializer, which runs before this constructor
            // body, so TargetFolder receives the value "Collection" here.
            TargetFolder = _manifestTargetFolder;
            // This overload always uses a real clock. The 2-argument constructor lands here,
            // because C# overload resolution prefers a candidate that needs no omitted optional
            // parameter.
            _dateProvider = new DateTimeProvider();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PowerStoreAdaptor"/> class.
        /// </summary>
        /// <param name="assetType">Type of the asset the adaptor will connect to.</param>
        /// <param name="configuration">A  <see cref="PowerStoreConfig" /> containing the configuration.</param>
        /// <param name="restClient">An optional instance for our <see cref="IPowerStoreConnector"/> implementation we need.</param>
        /// <exception cref="ArgumentNullException"><para>configuration</para> is missing.</exception>
        public PowerStoreAdaptor(IAssetType assetType, PowerStoreConfig configuration, IPowerStoreConnector restClient, IDateTimeProvider dateTimeProvider = null) : base(assetType)
        {
            Enforce.NotNull(assetType, nameof(assetType));
            Enforce.NotNull(configuration, nameof(configuration));

            _config = configuration;

            Enforce.NotNull(_config.Host, nameof(_config.Host));
            Enforce.NotNull(_config.Username, nameof(_config.Username));
            Enforce.NotNull(_config.Password, nameof(_config.Password));

            _restClient = restClient ?? new PowerStoreConnector(Trace, _config);

            TargetFolder = _manifestTargetFolder;
            // The provider is stored as given, including null when the argument is omitted.
            // MetricsArchive reads it only for its 24-hour fallback window.
            _dateProvider = dateTimeProvider;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PowerStoreAdaptor"/> class.
        /// </summary>
        /// <param name="assetType">Type of the asset the adaptor will connect to.</param>
        /// <param name="configuration">A  <see cref="PowerStoreConfig" /> containing the configuration.</param>
        /// <exception cref="ArgumentNullException"><para>configuration</para> is missing.</exception>
        public PowerStoreAdaptor(IAssetType assetType, PowerStoreConfig configuration)
            : this(assetType, configuration, null)
        { }

        /// <summary>
        /// Try to initialize the asset being profiled. You may leave it blank if don't need to do anything,
        /// or don't have to differentiate from this and <see cref="AssetAdaptorBase.GatherAsync"/>.
        /// </summary>
        /// <param name="progress"><see cref="IProgress{T}"/> to report our progression.</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/> to cancel the method</param>
        /// <returns>Return the value of <see cref="IAssetTypeInformation.Information"/>.</returns>
        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // The handler splits the reported progress into three steps: the start and the two
            // REST reads below.
            var progressHandler = new StepProgressHandler(progress, 3, Trace);

            progressHandler.NextStep($"Setting security Protocol...");

            var information = new PowerStoreInformation();

            // Get Software Version
            {

                // GetJson is called with optional set to false. If the connector yields no stream,
                // the result is null and the array check below is skipped.
                var softwareInstalledJson = await GetJson("software_installed?select=*", cancellationToken, progressHandler.NextStepProgress("getting software version"));
                
                if (softwareInstalledJson is JArray)
                {
                    var softwares = softwareInstalledJson.ToObject<PowerStoreSoftwareInstance[]>();
                    information.SoftwareInstalled = new Version(softwares.FirstOrDefault()?.ReleaseVersion);
                }

                // Majors up to MaxMajorVersionSupported pass, so 4.2 is accepted and 5.0 throws.
                if(!IsSupportedVersion(information.SoftwareInstalled))
                {
                    throw new PowerStoreConnectorException($"PowerStore v{MaxMajorVersionSupported + 1}.0+ is not supported yet.");
                }
            }

            // Get Node Information
            {
                var appliancesJson = await GetJson("appliance?select=*", cancellationToken, progressHandler.NextStepProgress("getting appliances"));

                if (appliancesJson is JArray)
                {
                    // These appliance records become Information.Instances; GatherPerformance
                    // later requests metrics for each one by its id.
                    information.Instances = appliancesJson.ToObject<PowerStoreInformationInstance[]>();
                }
            }

            // Host and Username are stored with the version so the returned object shows which
            // array was profiled. The password is not copied into it.
            information.Host = _config.Host;
            information.Username = _config.Username;

            Trace.Debug("Asset Type Adaptor is Initialized.");
            progressHandler.Complete();
            // The result is serialized to a JObject. GatherAsync and GatherPerformance deserialize
            // it back into PowerStoreInformation, so its properties must round-trip through
            // Json.NET.
            return JObject.FromObject(information);
        }

        /// <summary>
        /// Wrapper for single, unpaged downloads. It drops the IsComplete flag and returns only the
        /// manifest entry.
        /// </summary>
        private async Task<IManifestEntry> GetTempEntry(string uri, string name, IEntryDataType dataType, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)
        {
            return (await GetPartialTempEntry(uri, name, dataType, progressReport, cancellationToken, optional)).Consumable;
        }

        /// <summary>
        /// Downloads one GET response into a manifest entry with a "uri" attribute, and returns it
        /// with the connector's completeness flag.
        /// </summary>
        private async Task<PowerStorePagesResult> GetPartialTempEntry(string uri, string name, IEntryDataType dataType, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)
        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));
            Enforce.NotNullOrWhitespace(name, nameof(name));

            var progress = new StepProgressHandler(progressReport, 2, Trace);

            var res = await _restClient.GetResponseStreamAsync(uri, progress.NextStepProgress("downloading"), cancellationToken, optional);

	        // An optional resource that yields no stream is recorded as an in-memory empty JSON
	        // array and marked complete. A paging loop then stops after it instead of asking for
	        // more pages.
	        if (res.Stream == null && optional)
	        {
		        progress.NextStep("saving");
		        var fileInfo = await MakeManifestEntry<MemoryBlob>(name, new JArray());
		        fileInfo.Attributes["uri"] = uri;
		        progress.Complete();
		        return new PowerStorePagesResult(fileInfo, true);
	        }

            // The response stream is disposed once MakeManifestEntry has returned.
            using (res.Stream)
            {
                progress.NextStep("saving");
                var fileInfo = await MakeManifestEntry<TempFile>(name, dataType, res.Stream);
                fileInfo.Attributes["uri"] = uri;
                progress.Complete();
                // IsComplete comes from the connector; every paging loop treats true as the last
                // page.
                return new PowerStorePagesResult(fileInfo, res.IsComplete);
            }
        }
        
        /// <summary>
        /// Pages through a collection resource and adds one manifest entry per page to the consumer
        /// until the connector marks a page complete.
        /// </summary>
        private async Task GatherPaginatedEntries(IManifestConsumer consumer, string resourceName, string fileName, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)
        {
            uint page = 0;

            // Picks the separator for the paging parameters. "volume" becomes "volume?", and
            // "alert?state=neq.CLEARED" becomes "alert?state=neq.CLEARED&". With a limit of 500,
            // the first page of the latter is therefore
            // "alert?state=neq.CLEARED&select=*&offset=0&limit=500".
            resourceName += resourceName.Contains("?") ? "&" : "?";

            var progress = new StepProgressHandler(progressReport, 2, Trace);

            var returnedFewerRecords = false;
            while (!returnedFewerRecords)
            {
                try
                {
                    // The first page keeps the plain file name and later pages are numbered:
                    // fileName "appliances" gives appliances.json, appliances_1.json,
                    // appliances_2.json.
                    var entryRes = await GetPartialTempEntry($"{resourceName}select=*&offset={page * RecordsLimit}&limit={RecordsLimit}",
                                                             page == 0 ? $"{fileName}.json" : $"{fileName}_{page}.json",
                                                             EntryDataTypes.Json,
                                                             progress.NextStepProgress(),
                                                             cancellationToken,
                                                             optional);

                    // Each page goes to the consumer as soon as it is saved, so pages already
                    // added stay in the manifest even if a later page fails.
                    await consumer.Add(entryRes.Consumable, cancellationToken);

                    returnedFewerRecords = entryRes.IsComplete;
                }
                catch (PowerStoreConnectorException ex)
                {
                    // A failure on the first page means nothing was collected, so it propagates. A
                    // failure on a later page is logged and ends the loop with the pages gathered
                    // so far. Only PowerStoreConnectorException is handled this way; any other
                    // exception propagates on every page.
                    if (page == 0)
                    {
                        throw;
                    }
                    else
                    {
                        Trace.Debug($"Failed to retrieve subsequent page {page}", ex);
                        break;
                    }
                }

                page++;
            }

            progress.Complete();
        }

        /// <summary>
        /// Names the output files after the resource itself, so "volume" gives volume.json,
        /// volume_1.json and so on.
        /// </summary>
        private Task GatherPaginatedEntries(IManifestConsumer consumer, string resourceName, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)
        {
            return GatherPaginatedEntries(consumer, resourceName, resourceName, progressReport, cancellationToken, optional);
        }

        /// <summary>
        /// POST counterpart of GetPartialTempEntry. It sends requestPayload to uri and saves the
        /// response as a manifest entry with its completeness flag.
        /// </summary>
        private async Task<PowerStorePagesResult> PostPartialTempEntry<T>(string uri,
                                                                                string name,
                                                                                T requestPayload,
                                                                                IEntryDataType dataType,
                                                                                IProgress<IProgressDetails> progressReport,
                                                                                CancellationToken cancellationToken,
                                                                                bool optional)
        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));
            Enforce.NotNullOrWhitespace(name, nameof(name));
            Enforce.NotNull(requestPayload, nameof(requestPayload));

            var progress = new StepProgressHandler(progressReport, 2, Trace);

            var res = await _restClient.GetResponseStreamAsync(uri, requestPayload, progress.NextStepProgress("posting..."), cancellationToken, optional);

            // With no stream, the result has a null entry and is marked complete, which ends the
            // caller's paging loop on that page.
            if (res.Stream == null)
            {
                return new PowerStorePagesResult(null, true);
            }

            using (res.Stream)
            {
                progress.NextStep("Saving...");
                var fileInfo = await MakeManifestEntry<TempFile>(name, dataType, res.Stream);
                fileInfo.Attributes["uri"] = uri;
                progress.Complete();
                return new PowerStorePagesResult(fileInfo, res.IsComplete);
            }
        }

        private async Task<IManifestEntry> PostTempEntry<T>(string uri,
                                                                    string name,
                                                                    T requestPayload,
                                                                    IEntryDataType dataType,
                                                                    IProgress<IProgressDetails> progressReport,
                                                                    CancellationToken cancellationToken,
                                                                    bool optional)
        {

            // Returns only the entry, which is null when the connector gave no stream.
            return (await PostPartialTempEntry(uri, name, requestPayload, dataType, progressReport, cancellationToken, optional)).Consumable;
        }

        /// <summary>
        /// Fetches a resource and parses the whole body into one JToken instead of saving it. It
        /// serves the small lookups that steer collection.
        /// </summary>
        private async Task<JToken> GetJson(string uri, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));

            var progress = new StepProgressHandler(progressReport, 2, Trace);

            // The request is never optional here. The using block disposes the stream, and a null
            // stream returns null to the caller.
            using (var stream = (await _restClient.GetResponseStreamAsync(uri, progress.NextStepProgress(), cancellationToken, false)).Stream)
            {
                if (stream == null)
                {
                    return null;
                }

                try
                {
                    progress.NextStep("parsing response");

                    using (var reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        // The body is read as UTF-8 JSON. The token may be an array or an object,
                        // so callers type-check it before converting.
                        return await JToken.ReadFromAsync(new JsonTextReader(reader), cancellationToken);

                    }
                }
                finally
                {
                    // Progress completes in finally, so the step closes even when parsing throws
                    // or is cancelled.
                    progress.Complete();
                }
            }
        }

        /// <summary>
        /// Like GetJson but with a POST body. The optional flag is passed through, so an optional
        /// request that yields no stream returns null.
        /// </summary>
        private async Task<JToken> PostJson<T>(string uri, T postRequest, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)
        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));

            var progress = new StepProgressHandler(progressReport, 2, Trace);

            using (var stream = (await _restClient.GetResponseStreamAsync(uri, postRequest, progress.NextStepProgress("posting..."), cancellationToken, optional)).Stream)
            {
                if (stream == null)
                {
                    return null;
                }

                try
                {
                    progress.NextStep("parsing");

                    using (var reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        return await JToken.ReadFromAsync(new JsonTextReader(reader), cancellationToken);

                    }
                }
                finally
                {
                    progress.Complete();
                }
            }
        }

        private async Task GatherPerformance(IManifestConsumer entries, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            // Only the downloaded archives are collected here, because
            // ClusterPerformanceMetricsExists reads tar.gz content and the JSON metric pages are
            // not archives.
            var performanceManifests = new List<IManifestEntry>();
            Enforce.NotNull(entries, nameof(entries));
            Trace.Debug("Gathering performance...");

            // Reads back the object built in InitializationCallback. Its version and appliance
            // list decide which requests follow.
            var info = ((JToken)Information).ToObject<PowerStoreInformation>();
            // The step count is ten plus one per appliance, so two appliances give 12. With no
            // appliance list, the count is 10.
            var progress = new StepProgressHandler(progressReport, 10 + (info?.Instances?.Length ?? 0), Trace);

            // Cluster metrics come first and are not optional, so a first-page failure here aborts
            // the whole gather.
            await ClusterMetrics(entries, progress.NextStepProgress(), cancellationToken);

            // A missing appliance list is treated as empty, so no appliance metrics are requested.
            foreach (var appliance in info?.Instances ?? new PowerStoreInformationInstance[] { })
            {
                await ApplianceMetrics(entries, appliance, progress.NextStepProgress(), cancellationToken);
            }

            await FileSystemsMetrics(entries, info, progress.NextStepProgress(), cancellationToken);


            // The response shape differs by version: 3.x and later list ids under "ids", earlier
            // releases under "archive_id". A null response leaves archiveIds null and skips all
            // downloads.
            var metricsArchive = await MetricsArchive(progress.NextStepProgress(""), cancellationToken, info?.SoftwareInstalled);
            var archiveIds = IsMajorVersion3OrHigher(info?.SoftwareInstalled) ? (JArray)metricsArchive?["ids"] : (JArray)metricsArchive?["archive_id"];
            if (archiveIds != null && archiveIds.Count > 0)
            {
               
                foreach (var archiveId in archiveIds.ToObject<List<string>>())
                {
                    // The download route and file name follow the same version split. For id abc,
                    // 3.x uses metrics_archive/abc/download saved as abc_support_metrics.tgz,
                    // while 2.x uses support_metrics_archive/abc saved as
                    // abc_support_metrics_48hours.tgz.
                    var downloadUri = IsMajorVersion3OrHigher(info?.SoftwareInstalled) ? $@"metrics_archive/{archiveId}/download" : $"support_metrics_archive/{archiveId}";
                    var downloadedFileName = IsMajorVersion3OrHigher(info?.SoftwareInstalled) ? $"{archiveId}_support_metrics.tgz" : $"{archiveId}_support_metrics_48hours.tgz";
                    var fileToDownload = await GetTempEntry(downloadUri, downloadedFileName, EntryDataTypes.TarGz,
                        progress.NextStepProgress($"downloading archive {archiveId}"), cancellationToken, false);

                    // Each archive is added to the manifest and also kept in performanceManifests
                    // for the check below.
                    performanceManifests.Add(fileToDownload);
                    await entries.Add(fileToDownload, cancellationToken);
                }
            }
            
            // Collection fails when no downloaded archive holds a usable cluster performance CSV.
            // This includes the case where no archive ids came back at all.
            if (!await ClusterPerformanceMetricsExists(performanceManifests))
            {
                Trace.Error("The PowerStore API did not return performance cluster metrics data.");
                throw new PowerStoreConnectorException("The PowerStore API did not return performance cluster metrics data, please contact PowerStore support.");
            }

            progress.Complete();
        }

        private async Task FileSystemsMetrics(IManifestConsumer entries, PowerStoreInformation powerStoreInformation, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            // Runs only when Major is at least 4 and Minor at least 1, such as 4.1 or 4.2.
            // Versions 4.0 and 3.x skip file-system metrics entirely.
            if(IsMajorVersion4AndMinorVersionOneOrHigher(powerStoreInformation?.SoftwareInstalled))
            {
                var progress = new StepProgressHandler(progressReport, 2, Trace);

                var fileSystemJson = await GetJson("file_system?select=*", cancellationToken, progress.NextStepProgress(""));

                if (fileSystemJson is JArray)
                {
                    foreach (var fileSystem in fileSystemJson)
                    {
                        var id = fileSystem["id"]?.ToString();
                        // Records without a non-blank id are skipped, because the id is both the
                        // metrics entity and part of the saved file name.
                        if (!string.IsNullOrWhiteSpace(id))
                        {
                            var fileSystemRequest = new { entity = "space_metrics_by_file_system", entity_id = id, interval = "One_Hour" };
                            // These requests are optional, passed as the last argument. Files are
                            // named metrics_by_file_system_<id>.json, then
                            // metrics_by_file_system_<id>_1.json for later pages.
                            await FetchMetrics(entries, id, fileSystemRequest, progress, cancellationToken, "metrics_by_file_system", true);
                        }
                    }
                }

                progress.Complete();
            }
        }

        /// <summary>
        /// Opens each entry as a gzip-compressed tar and scans its members for a file named
        /// performance_metrics_by_cluster.csv in any folder.
        /// </summary>
        private static async Task<bool> ClusterPerformanceMetricsExists(IEnumerable<IManifestEntry> contents)
        {
            foreach (var content in contents)
            {
                using (var stream = await content.GetContentAsStreamAsync())
                using (var gzipStream = new GZipInputStream(stream))
                using (var tarStream = new TarInputStream(gzipStream))
                {
                    TarEntry entry;
                    while ((entry = tarStream.GetNextEntry()) != null)
                    {
                        var filename = Path.GetFileName(entry.Name);
                        // Directory entries are ignored. Only the file-name part of the tar path
                        // is compared, as an exact, case-sensitive match.
                        if (entry.IsDirectory != true && filename == @"performance_metrics_by_cluster.csv")
                        {
                            using (var entryStream = new MemoryStream())
                            {
                                // CopyEntryContents reads the current member's bytes into memory,
                                // and the copy is rewound before its lines are read.
                                tarStream.CopyEntryContents(entryStream);
                                entryStream.Position = 0;

                                using (var reader = new StreamReader(entryStream))
                                {
                                    var headerLine = reader.ReadLine();

                                    // A match needs a header with a timestamp column, compared
                                    // case-insensitively, followed by a non-blank second line. A
                                    // header "Timestamp,avg_latency" with one data row passes; the
                                    // same header with no row does not.
                                    if (!string.IsNullOrWhiteSpace(headerLine) &&
                                        headerLine.Split(',').Contains("timestamp", StringComparer.OrdinalIgnoreCase) &&
                                        !string.IsNullOrWhiteSpace(reader.ReadLine()))
                                    {
                                        // Returns on the first match; later archives are not
                                        // opened.
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // False for an empty list, or when no archive holds a matching file with data.
            return false;
        }

        /// <summary>
        /// Pages through the cluster space metrics with one POST per page. Files are
        /// metrics_by_cluster.json, metrics_by_cluster_1.json and so on.
        /// </summary>
        private async Task ClusterMetrics(IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            var progress = new StepProgressHandler(progressReport, 2, Trace);

            var clusterMetricsRequest = new { entity = "space_metrics_by_cluster", entity_id = "0", interval = "One_Hour" };
            uint page = 0;
            bool returnedFewerRecords = false;
            while (!returnedFewerRecords)
            {
                try
                {
                    // Offset and limit go in the query string, while the entity selection goes in
                    // the JSON body. This request is not optional.
                    var res = await PostPartialTempEntry($"metrics/generate?offset={page * RecordsLimit}&limit={RecordsLimit}", page == 0 ? "metrics_by_cluster.json": $"metrics_by_cluster_{page}.json", clusterMetricsRequest, EntryDataTypes.Json, progress.NextStepProgress("cluster metrics"), cancellationToken, false);
                    await consumer.Add(res.Consumable, cancellationToken);

                    returnedFewerRecords = res.IsComplete;
                }
                catch (PowerStoreConnectorException ex)
                {
                    if (page == 0)
                    {
                        throw;
                    }
                    else
                    {
                        Trace.Debug($"Failed to retrieve subsequent page {page}", ex);
                        break;
                    }
                }

                page++;
            }

            progress.Complete();
        }

        /// <summary>
        /// Requests space metrics for one appliance, keyed by its id. The request is not optional,
        /// so a first-page failure stops GatherPerformance.
        /// </summary>
        private async Task ApplianceMetrics(IManifestConsumer entries, PowerStoreInformationInstance appliance, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            var progress = new StepProgressHandler(progressReport, 2, Trace);

            var applianceMetricsRequest = new { entity = "space_metrics_by_appliance", entity_id = appliance.id, interval = "One_Hour" };
            // The progress handler is passed down as-is, so every page fetched advances this
            // method's steps.
            await FetchMetrics(entries, appliance.id, applianceMetricsRequest, progress, cancellationToken, "metrics_by_appliance");

            progress.Complete();
        }

        /// <summary>
        /// Shared POST pager for per-entity metrics. An appliance with id A1 gives
        /// metrics_by_appliance_A1.json, then metrics_by_appliance_A1_1.json for the second page.
        /// </summary>
        private async Task FetchMetrics(IManifestConsumer entries, string entityId, object requestPayload, StepProgressHandler progress, CancellationToken cancellationToken, string filePrefix, bool isOptional = false)
        {
            uint page = 0;
            bool returnedFewerRecords = false;
            while (!returnedFewerRecords)
            {
                try
                {
                    var res = await PostPartialTempEntry($"metrics/generate?offset={page * RecordsLimit}&limit={RecordsLimit}", page == 0 ? filePrefix + "_" + entityId + ".json": $"{filePrefix}_{entityId}_{page}.json", requestPayload, EntryDataTypes.Json, progress.NextStepProgress(filePrefix + " for " + entityId), cancellationToken, isOptional);
                    await entries.Add(res.Consumable, cancellationToken);

                    // An optional page with no stream comes back complete, which ends the loop
                    // after that page.
                    returnedFewerRecords = res.IsComplete;
                }
                catch (PowerStoreConnectorException ex)
                {
                    if (page == 0)
                    {
                        throw;
                    }
                    else
                    {
                        Trace.Debug($"Failed to retrieve subsequent page {page}", ex);
                        // A failure after the first page is logged, and the pages already added
                        // are kept.
                        break;
                    }
                }

                page++;
            }
        }

        /// <summary>
        /// Assigned to TargetFolder in the constructors.
        /// </summary>
        private readonly string _manifestTargetFolder = "Collection";
        /// <summary>
        /// Clock for the 24-hour fallback window in MetricsArchive.
        /// </summary>
        private readonly IDateTimeProvider _dateProvider;

        /// <summary>
        /// Asks the array to build a metrics archive and returns the response that names the
        /// archive ids.
        /// </summary>
        private async Task<JObject> MetricsArchive(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, Version softwareVersion)
        {
            var progress = new StepProgressHandler(progressReport, 2, Trace);
            JObject result = null;

            if (IsMajorVersion3OrHigher(softwareVersion))
            {
                var postMetricsArchive = new { };
                // On 3.x and later, the first request sends an empty object and is optional. If it
                // yields no stream, the result is null and the fallback below runs.
                result = (JObject)await PostJson($"metrics_archive/generate", postMetricsArchive, progress.NextStepProgress("request metrics archive"), cancellationToken, true);

                if (result == null)
                {
                    var reasonOfFailure = "Performance Metrics are limited to the latest 24 hours performance data due to a PowerStore Timeout error at requested 96hrs performance data. PowerStore Timeout error is fixed in Victory (4.0). For more details, please contact GartaTro Support.";
                    // The fallback is recorded as a collection warning against the configured host
                    // before the retry.
                    AddWarning(1,
                                        "Warnings",
                                        AssetAdaptorCollectionWarningSeverity.Medium,
                                        reasonOfFailure, _config.Host);
                    // The window ends ten minutes before the current UTC time and starts 24 hours
                    // earlier. Both bounds are sent as round-trip "o" timestamps.
                    var date = _dateProvider.GetDateTimeUtcNow().AddMinutes(-10);
                    var localpostMetricsArchive = new { start_date = date.AddHours(-24).ToString("o"), end_date = date.ToString("o") };
                    // The retry is not optional.
                    result = (JObject)await PostJson($"metrics_archive/generate", localpostMetricsArchive, progress.NextStepProgress("request metrics archive with 24 hours range"), cancellationToken, false);
                }
            }
            else
            {
                // Older releases take the window in seconds: the end is 48 * 60 * 60 = 172800 and
                // the start is 0.
                var postMetricsArchive = new { end_time_utc_sec = 48 * 60 * 60, start_time_utc_sec = 0 };
                result = (JObject)await PostJson($"support_metrics_archive/generate", postMetricsArchive, progress.NextStepProgress("request metrics archive"), cancellationToken, false);
            }
            
            progress.Complete();
            return result;
        }

        private bool IsMajorVersion3OrHigher(Version softwareVersion)
        {
            // Only the major number counts: 3.0 and 4.2 give true, 2.1 gives false.
            return softwareVersion.Major >= 3;
        }
        private static bool IsMajorVersion4AndMinorVersionOneOrHigher(Version softwareVersion)
        {
            // Both parts must pass: 4.1 and 4.3 give true, 4.0 gives false.
            return softwareVersion.Major >= 4 && softwareVersion.Minor >= 1;
        }

        private bool IsSupportedVersion(Version softwareVersion)
        {
            return softwareVersion.Major <= MaxMajorVersionSupported;
        }


        /// <summary>
        /// Gather the inventory/configuration.
        /// </summary>
        /// <param name="consumer">A <see cref="IManifestConsumer"/> we're adding entries to.</param>
        /// <param name="progress"><see cref="IProgress{T}"/> to report our progression.</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/> to cancel the method</param>
        /// <returns>An asynchronous task that will provide a <see cref="IManifestEntry"/> when resolved.</returns>
        /// <exception cref="ArgumentNullException"><para>consumer</para> is missing.</exception>
        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Writes the inventory resources in a fixed order and then the performance data, all
            // into the same consumer.
            Enforce.NotNull(consumer, nameof(consumer));

            Trace?.Debug("Gathering configuration/inventory...");

            // Information is read before Initialize is awaited below, so it must already hold the
            // initialization result.
            var info = ((JToken)Information).ToObject<PowerStoreInformation>();

            // Step total for progress reporting. Major 3 and later get 16, which equals the calls
            // made when the pre-3 resources are skipped: one Initialize, 14 resources and one
            // performance step. Earlier majors get 21.
            var length = IsMajorVersion3OrHigher(info.SoftwareInstalled) ? 16 : 21;

            var gatherProgress = new StepProgressHandler(progress, length, Trace);

            await Initialize(gatherProgress.NextStepProgress(), cancellationToken);

            await GatherPaginatedEntries(consumer, "software_installed", gatherProgress.NextStepProgress(), cancellationToken, false);
            // software_installed keeps its resource name as its file name, while appliance output
            // is saved as appliances.json.
            await GatherPaginatedEntries(consumer, "appliance", "appliances", gatherProgress.NextStepProgress(), cancellationToken, false);

            if (!IsMajorVersion3OrHigher(info.SoftwareInstalled))
            {
                // The *_list_cma_view resources and nas_volume are requested only on releases
                // before 3.
                await GatherPaginatedEntries(consumer, "appliance_list_cma_view", gatherProgress.NextStepProgress(), cancellationToken, false);
            }

            await GatherPaginatedEntries(consumer, "volume", gatherProgress.NextStepProgress(), cancellationToken, false);
            await GatherPaginatedEntries(consumer, "file_system", gatherProgress.NextStepProgress(), cancellationToken, false);
            await GatherPaginatedEntries(consumer, "host", gatherProgress.NextStepProgress(), cancellationToken, false);
            await GatherPaginatedEntries(consumer, "hardware", gatherProgress.NextStepProgress(), cancellationToken, false);
            await GatherPaginatedEntries(consumer, "nas_server", gatherProgress.NextStepProgress(), cancellationToken, false);
            await GatherPaginatedEntries(consumer, "nfs_server", gatherProgress.NextStepProgress(), cancellationToken, false);
            await GatherPaginatedEntries(consumer, "cluster", gatherProgress.NextStepProgress(), cancellationToken, false);
            await GatherPaginatedEntries(consumer, "virtual_volume", gatherProgress.NextStepProgress(), cancellationToken, false);

            if (!IsMajorVersion3OrHigher(info.SoftwareInstalled))
            {
                await GatherPaginatedEntries(consumer, "nas_volume", gatherProgress.NextStepProgress(), cancellationToken, false);
                await GatherPaginatedEntries(consumer, "virtual_volume_list_cma_view", gatherProgress.NextStepProgress(), cancellationToken, false);
                await GatherPaginatedEntries(consumer, "file_system_list_cma_view", gatherProgress.NextStepProgress(), cancellationToken, false);
                await GatherPaginatedEntries(consumer, "volume_list_cma_view", gatherProgress.NextStepProgress(), cancellationToken, false);
            }

            await GatherPaginatedEntries(consumer, "ip_port", gatherProgress.NextStepProgress(), cancellationToken, false);
            await GatherPaginatedEntries(consumer, "fc_port", gatherProgress.NextStepProgress(), cancellationToken, false);
            await GatherPaginatedEntries(consumer, "eth_port", gatherProgress.NextStepProgress(), cancellationToken, false);
            // Only alerts whose state is not CLEARED are fetched, and they are saved as
            // alert.json, alert_1.json and so on.
            await GatherPaginatedEntries(consumer, "alert?state=neq.CLEARED", "alert", gatherProgress.NextStepProgress(), cancellationToken, false);

            // Performance runs last. It can throw after every inventory page has already been
            // added.
            await GatherPerformance(consumer, gatherProgress.NextStepProgress(), cancellationToken);

            gatherProgress.Complete("configuration/inventory collection successful.");

            return;
        }

        ~PowerStoreAdaptor()
        {
            // The finalizer disposes the connector whenever it implements IDisposable, including a
            // connector that was passed in.
            if (_restClient is IDisposable disposableClass)
            {
                Trace.Debug($"PowerStore Connection {InstanceId} being disposed.");
                disposableClass.Dispose();
            }
        }
    }
}
