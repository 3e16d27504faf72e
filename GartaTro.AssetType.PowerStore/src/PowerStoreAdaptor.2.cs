/*
 * Implements a PowerStore collector that reads inventory, alerts and performance data from a
 * PowerStore REST connector and saves each response as a manifest entry. InitializationCallback
 * queries the installed software version and the appliance list, then returns them as a JObject.
 * GatherAsync reads that information back and uses the major version to choose which resource
 * lists and which metrics archive endpoints to request. Most requests go through the paging
 * helpers, which raise the offset by RecordsLimit until the connector reports a complete result,
 * and hand every page to the consumer as it arrives. The performance step then downloads the
 * metrics archives and fails the gather unless one of them holds a usable cluster performance CSV.
 */
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.GZip;
using GartaTro.AssetType.PowerStore.Config;
using GartaTro.AssetType.PowerStore.Helper;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using GartaTro.Collector.Common.Progress;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.PowerStore
{
    /// <summary>
    /// Registers the adaptor under the POWERSTORE key, names its configuration class, and declares
    /// a single gather type, config, that takes no options class.
    /// </summary>
    [AdaptorConfig("POWERSTORE", "PowerStore", "PowerStore Collector",
                                      configOptionsJson: @"{'ConfigClass':'GartaTro.AssetType.PowerStore.Config.PowerStoreConfig, GartaTro.AssetType.PowerStore, Version=1.0.0.0', 
                       'GatherTypes':[
                        {'GatherType':'config', 'OptionsClass':null}
                       ]
                      }")]
    public class PowerStoreAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Clamps the configured page size to 1..10000 so the offset and limit query values are
        /// never zero or unbounded; for example, 0 gives 1, 50000 gives 10000 and 500 stays 500.
        /// </summary>
        private uint RecordsLimit => Math.Max((uint)1, Math.Min((uint)10000, _config.MaxRecordsPerRequest));
        /// <summary>
        /// Assigned to TargetFolder in the constructor, so the entries this adaptor creates are
        /// placed under this folder name.
        /// </summary>
        private readonly string _manifestTargetFolder = "Collection";
        private readonly PowerStoreConfig _config;
        private readonly IPowerStoreConnector _restClient;

        /// <summary>
        /// Highest major release accepted by IsSupportedVersion; a 5.x system fails initialization
        /// with the message "PowerStore v5.0+ is not supported yet."
        /// </summary>
        private const int MaxMajorVersionSupported = 4;

        /// <summary>
        /// Creates a new PowerStore Asset Adaptor
        /// </summary>
        public PowerStoreAdaptor(IAssetType assetType, PowerStoreConfig configuration, IPowerStoreConnector restClient) : base(assetType)
        {
            Enforce.NotNull(assetType, nameof(assetType));
            Enforce.NotNull(configuration, nameof(configuration));

            _config = configuration;

            // Host, username and password are checked once here, so later request code can use
            // them without null checks.
            Enforce.NotNull(_config.Host, nameof(_config.Host));
            Enforce.NotNull(_config.Username, nameof(_config.Username));
            Enforce.NotNull(_config.Password, nameof(_config.Password));

            // A null connector, which the two-argument constructor always passes, is replaced by a
            // PowerStoreConnector built from this adaptor's Trace and configuration; a supplied
            // connector is used as given.
            _restClient = restClient ?? new PowerStoreConnector(Trace, _config);

            TargetFolder = _manifestTargetFolder;
        }

        /// <summary>
        /// Creates a new PowerStore Asset Adaptor
        /// </summary>
        public PowerStoreAdaptor(IAssetType assetType, PowerStoreConfig configuration) : this(assetType, configuration, null)
        {
        }

        /// <summary>
        /// Runs three progress steps: a label step, then the software version query, then the
        /// appliance query. It rejects unsupported major versions before asking for appliances.
        /// </summary>
        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            StepProgressHandler progressHandler = new StepProgressHandler(progress, 3, Trace);
            progressHandler.NextStep("Setting security Protocol...");

            var information = new PowerStoreInformation();


            var softwareInstalled = await GetJson("software_installed?select=*", cancellationToken, progressHandler.NextStepProgress("getting software version"));
            if (softwareInstalled is JArray)
            {
                information.SoftwareInstalled = new Version(softwareInstalled.ToObject<PowerStoreSoftwareInstance[]>().FirstOrDefault()?.ReleaseVersion);
            }

            // Runs before any inventory is requested, so an unsupported system fails during
            // initialization and not partway through a gather.
            if (!IsSupportedVersion(information.SoftwareInstalled))
            {
                throw new PowerStoreConnectorException($"PowerStore v{MaxMajorVersionSupported + 1}.0+ is not supported yet.");
            }

            // The appliance ids stored here set how many per-appliance metrics requests
            // GatherPerformance makes.
            var appliances = await GetJson("appliance?select=*", cancellationToken, progressHandler.NextStepProgress("getting appliances"));
            if (appliances is JArray)
            {
                information.Instances = appliances.ToObject<PowerStoreInformationInstance[]>();
            }

            // Host and username are saved in the returned information, and the password is not.
            information.Host = _config.Host;
            information.Username = _config.Username;

            Trace.Debug("Asset Type Adaptor is Initialized.");
            progressHandler.Complete();
            return JObject.FromObject(information);
        }

        /// <summary>
        /// Convenience wrapper that drops the completeness flag, for callers that fetch a single
        /// non-paged resource such as a metrics archive.
        /// </summary>
        private async Task<IManifestEntry> GetTempEntry(string uri, string name, IEntryDataType dataType, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)
        {
            return (await GetPartialTempEntry(uri, name, dataType, progressReport, cancellationToken, optional)).Consumable;
        }

        /// <summary>
        /// Downloads one response in two progress steps, downloading and then saving, and wraps the
        /// stored entry with the connector's IsComplete flag, which callers that page use to decide
        /// whether to stop.
        /// </summary>
        private async Task<PowerStorePagesResult> GetPartialTempEntry(string uri, string name, IEntryDataType dataType, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)
        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));
            Enforce.NotNullOrWhitespace(name, nameof(name));

            StepProgressHandler progress = new StepProgressHandler(progressReport, 2, Trace);

            // The optional flag is passed to the connector; the branch below treats a null stream
            // on an optional request as "nothing available" and not as an error.
            PowerStoreConnectorPagesResult res = await _restClient.GetResponseStreamAsync(uri, progress.NextStepProgress("downloading"), cancellationToken, optional);
            // For a missing optional resource, an empty JSON array is stored in memory under the
            // same name and the result is marked complete, so a paging loop ends on that page.
            if (res.Stream == null && optional)
            {
                progress.NextStep("saving");
                var mem = await MakeManifestEntry<MemoryBlob>(name, new JArray()); // save an empty array, no support for other manifest types
                mem.Attributes["uri"] = uri;
                progress.Complete();
                return new PowerStorePagesResult(mem, true);
            }

            // Disposes the response stream once MakeManifestEntry has read it into a temp file,
            // even if saving throws.
            using (res.Stream)
            {
                progress.NextStep("saving");
                var ret = await MakeManifestEntry<TempFile>(name, dataType, res.Stream);
                ret.Attributes["uri"] = uri;

                progress.Complete();
                return new PowerStorePagesResult(ret, res.IsComplete);
            }
        }

        /// <summary>
        /// Requests a resource page by page and adds each page to the consumer as soon as it is
        /// saved. It stops when a page reports IsComplete, or when a later page fails with a
        /// connector error. Pages added before a failure stay in the manifest.
        /// </summary>
        private async Task GatherPaginatedEntries(IManifestConsumer consumer, string resourceName, string fileName, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)
        {
            uint page = 0;
            // Chooses the separator for the appended query values; for example,
            // "alert?state=neq.CLEARED" becomes
            // "alert?state=neq.CLEARED&select=*&offset=0&limit=500" when RecordsLimit is 500.
            resourceName += resourceName.Contains("?") ? "&" : "?"; // in case there is already a parameter in the query string
            StepProgressHandler progress = new StepProgressHandler(progressReport, 2, Trace);
            // The page counter drives both the offset and the file name; with RecordsLimit 500,
            // page 2 requests offset=1000&limit=500 and is saved as "volume_2.json", while page 0
            // is saved as "volume.json".
            for (var isFinished = false; !isFinished; page++)
            {
                try
                {
                    var entryRes = await GetPartialTempEntry(
                        $"{resourceName}select=*&offset={page * RecordsLimit}&limit={RecordsLimit}",
                        page == 0 ? fileName + ".json" : $"{fileName}_{page}.json",
                        EntryDataTypes.Json,
                        progress.NextStepProgress(),
                        cancellationToken,
                        optional
                        );

                    await consumer.Add(entryRes.Consumable, cancellationToken);

                    // Make sure we have the entire context
                    isFinished = entryRes.IsComplete;
                }
                catch (PowerStoreConnectorException e)
                {
                    // A connector error on the first page propagates, so a resource that cannot be
                    // read at all fails the gather. Errors on later pages only end the loop.
                    // Exceptions of other types are not caught here.
                    if (page == 0) throw;

                    Trace.Debug($"Failed to retrieve subsequent page {page}", e);
                    break;
                }
            }

            progress.Complete();
        }

        /// <summary>
        /// Overload that uses the resource name as the file name too, for resources with no query
        /// string in their name.
        /// </summary>
        private Task GatherPaginatedEntries(IManifestConsumer consumer, string resourceName, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)
        {
            return GatherPaginatedEntries(consumer, resourceName, resourceName, progressReport, cancellationToken, optional);
        }

        /// <summary>
        /// POST counterpart of GetPartialTempEntry: it sends the payload, saves the response as a
        /// temp file, and returns the connector's completeness flag with it.
        /// </summary>
        private async Task<PowerStorePagesResult> PostPartialTempEntry<T>(string uri, string name, T requestPayload, IEntryDataType dataType, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)
        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));
            Enforce.NotNullOrWhitespace(name, nameof(name));
            Enforce.NotNull(requestPayload, nameof(requestPayload));

            StepProgressHandler progress = new StepProgressHandler(progressReport, 2, Trace);

            PowerStoreConnectorPagesResult res = await _restClient.GetResponseStreamAsync<T>(uri, requestPayload, progress.NextStepProgress("posting..."), cancellationToken, optional);

            // When no stream comes back, the result carries no entry and is marked complete, so a
            // paging caller stops after this page.
            if (res.Stream == null)
            {
                return new PowerStorePagesResult(null, true);
            }

            using (res.Stream)
            {
                progress.NextStep("Saving...");
                IManifestEntry entry = await MakeManifestEntry<TempFile>(name, dataType, res.Stream);
                entry.Attributes["uri"] = uri;

                progress.Complete();
                return new PowerStorePagesResult(entry, res.IsComplete);
            }
        }

        private async Task<IManifestEntry> PostTempEntry<T>(string uri, string name, T requestPayload, IEntryDataType dataType, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)
        {
            return (await PostPartialTempEntry(uri, name, requestPayload, dataType, progressReport, cancellationToken, optional)).Consumable;
        }

        /// <summary>
        /// Fetches a resource and parses the whole body as one JSON token (array or object) using
        /// UTF-8. The request is never optional, so connector failures surface to the caller.
        /// </summary>
        private async Task<JToken> GetJson(string uri, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));

            StepProgressHandler progress = new StepProgressHandler(progressReport, 2, Trace);

            using (var stream = (await _restClient.GetResponseStreamAsync(uri, progress.NextStepProgress(), cancellationToken, optional: false)).Stream) // do not make optional, catch the exception and throw it
            {
                if (stream == null)
                {
                    // should never reach here, we use optional = false
                    return null;
                }

                // The finally block completes the progress steps even when parsing fails or is
                // cancelled, and the exception then propagates.
                try
                {
                    progress.NextStep("parsing response");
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

        /// <summary>
        /// Same parsing as GetJson but for a POST. It passes the caller's optional flag and returns
        /// null when the connector returns no stream.
        /// </summary>
        private async Task<JToken> PostJson<T>(string uri, T postRequest, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)
        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));

            StepProgressHandler progress = new StepProgressHandler(progressReport, 2, Trace);

            using (var stream = (await _restClient.GetResponseStreamAsync<T>(uri, postRequest, progress.NextStepProgress("posting..."), cancellationToken, optional)).Stream)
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

        /// <summary>
        /// Collects cluster metrics, then metrics for each appliance, then requests and downloads
        /// the metrics archives. It fails unless one downloaded archive contains cluster
        /// performance data. The archives are kept in a local list so they can be reopened for that
        /// check after they are handed to the consumer.
        /// </summary>
        private async Task GatherPerformance(IManifestConsumer entries, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            List<IManifestEntry> performanceManifests = new List<IManifestEntry>();

            Enforce.NotNull(entries, nameof(entries));

            Trace.Debug("Gathering performance...");

            // Reads back the information in the shape InitializationCallback serializes; the
            // appliance list and software version steer the calls below.
            var info = ((JToken)Information).ToObject<PowerStoreInformation>();

            // Sizes the progress steps as a base of 10 plus one per appliance; for example, two
            // appliances give 12 steps.
            var progress = new StepProgressHandler(progressReport, 10 + (info?.Instances?.Length ?? 0), Trace);

            await ClusterMetrics(entries, progress.NextStepProgress(), cancellationToken); // one item

            foreach (PowerStoreInformationInstance appliance in info?.Instances ?? new PowerStoreInformationInstance[0]) // one item for each appliance
            {
                await ApplianceMetrics(entries, appliance, progress.NextStepProgress(), cancellationToken);
            }

            // The returned JSON lists the archive ids to download; on 3.x and later they are under
            // "ids", and on earlier releases under "archive_id".
            var archive = await MetricsArchive(progress.NextStepProgress(""), cancellationToken, info?.SoftwareInstalled);

            JArray ids = IsMajorVersion3OrHigher(info?.SoftwareInstalled) ?
                (JArray)archive?["ids"] :
                (JArray)archive?["archive_id"];

            if (ids != null && ids.Count > 0)
            {
                foreach (string id in ids.ToObject<List<string>>())
                {
                    // The download path depends on the major version: 3.x and later use
                    // metrics_archive/<id>/download, and earlier releases use
                    // support_metrics_archive/<id>.
                    string resourceURI = IsMajorVersion3OrHigher(info?.SoftwareInstalled) ?
                        "metrics_archive/" + id + "/download"
                        : "support_metrics_archive/" + id;

                    // Each archive is stored as a gzip-compressed tar named after its id. The
                    // download is not optional, so a missing archive fails the gather.
                    var tar = await GetTempEntry(
                        resourceURI,
                        id + "_support_metrics_48hours.tgz",
                        EntryDataTypes.TarGz,
                        progress.NextStepProgress("downloading archive " + id),
                        cancellationToken,
                        optional: false
                        );

                    performanceManifests.Add(tar);

                    await entries.Add((IManifestEntryConsumable)tar, cancellationToken);
                }
            }

            // At this point the archives are not stream based and we're able to quickly open and check
            // the archive contents we need to see "performance_metrics_by_cluster.csv"
            // and that it has at least one record
            var clusterPerfExists = await ClusterPerformanceMetricsExists(performanceManifests);
            // If no archive ids were returned, the list is empty, the check yields false, and the
            // gather fails here.
            if (!clusterPerfExists)
            {
                Trace.Error("The PowerStore API did not return performance cluster metrics data.");
                throw new PowerStoreConnectorException("The PowerStore API did not return performance cluster metrics data, please contact PowerStore support.");
            }

            progress.Complete();
        }

        /// <summary>
        /// Returns true as soon as any archive contains a file named
        /// performance_metrics_by_cluster.csv, in any folder, whose header has a timestamp column
        /// (matched case-insensitively) and whose second line is not blank. Returns false for an
        /// empty list, or when no archive passes.
        /// </summary>
        private static async Task<bool> ClusterPerformanceMetricsExists(IEnumerable<IManifestEntry> contents)
        {
            foreach (var entry in contents)
            {
                using (var archiveStream = await entry.GetContentAsStreamAsync())
                using (var gzip = new GZipInputStream(archiveStream))
                using (var tar = new TarInputStream(gzip))
                {
                    TarEntry tarEntry;
                    // Walks tar entries in order through the gzip stream; each archive is read
                    // again from the start through GetContentAsStreamAsync.
                    while ((tarEntry = tar.GetNextEntry()) != null)
                    {
                        string fileName = Path.GetFileName(tarEntry.Name);
                        if (!tarEntry.IsDirectory && fileName == "performance_metrics_by_cluster.csv")
                        {
                            using (var entryStream = new MemoryStream())
                            {
                                // Copies only the current tar entry into memory so its first two
                                // lines can be read with a StreamReader.
                                tar.CopyEntryContents(entryStream);
                                entryStream.Position = 0;

                                using (var reader = new StreamReader(entryStream))
                                {
                                    // peek the header
                                    var header = reader.ReadLine();
                                    // For example, a header "timestamp,cluster_id,..." followed by
                                    // one data row passes, while a file with only a header, or one
                                    // without a timestamp column, fails.
                                    if (
                                        !string.IsNullOrWhiteSpace(header) &&
                                        header.Split(',').Contains("timestamp", StringComparer.OrdinalIgnoreCase) // check for at least the timestamp property in the header
                                        && !string.IsNullOrWhiteSpace(reader.ReadLine()) // check for at least on record
                                        )
                                    {
                                        return true;
                                    }
                                    // A CSV that fails the test does not end the search; the loop
                                    // goes on to later tar entries and later archives.
                                    continue;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Pages through the cluster space metrics at hourly interval by POSTing the same request
        /// body with a growing offset. Pages are named metrics_by_cluster.json, then
        /// metrics_by_cluster_1.json, and so on.
        /// </summary>
        private async Task ClusterMetrics(IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            StepProgressHandler progress = new StepProgressHandler(progressReport, 2, Trace);

            var clusterMetricsRequest = new
            {
                resource_type = "space_metrics_by_cluster",
                resource_id = "0",
                interval = "One_Hour"
            };

            // The completion flag is a uint because a for initializer can declare only one type; 0
            // keeps the loop going and 1 ends it after the current page.
            for (uint page = 0, isFinished = 0; isFinished == 0; page++)
            {
                try
                {
                    var res = await PostPartialTempEntry(
                    $"metrics/generate?offset={page * RecordsLimit}&limit={RecordsLimit}",
                    page == 0 ? "metrics_by_cluster.json" : $"metrics_by_cluster_{page}.json",
                    clusterMetricsRequest,
                    EntryDataTypes.Json,
                    progress.NextStepProgress("cluster metrics"),
                    cancellationToken,
                    optional: false
                    );

                    await consumer.Add(res.Consumable, cancellationToken);

                    // Make sure we have the entire context
                    isFinished = res.IsComplete ? 1u : 0u;
                }
                catch (PowerStoreConnectorException e)
                {
                    // Same error rule as GatherPaginatedEntries: a failure on the first page
                    // aborts, and a failure on a later page keeps the pages already added and
                    // stops.
                    if (page == 0) throw;

                    Trace.Debug($"Failed to retrieve subsequent page {page}", e);
                    break;
                }
            }

            progress.Complete();
        }

        /// <summary>
        /// Same paging as ClusterMetrics, but the request body carries the appliance id, and each
        /// page's file name includes that id, for example metrics_by_appliance_&lt;id&gt;_2.json
        /// for page 2.
        /// </summary>
        private async Task ApplianceMetrics(IManifestConsumer entries, PowerStoreInformationInstance appliance, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            StepProgressHandler progress = new StepProgressHandler(progressReport, 2, Trace);

            var applianceMetricsRequest = new
            {
                resource_type = "space_metrics_by_appliance",
                resource_id = appliance.id,
                interval = "One_Hour"
            };

            for (uint page = 0, isFinished = 0; isFinished == 0; page++)
            {
                try
                {
                    var res = await PostPartialTempEntry(
                        $"metrics/generate?offset={page * RecordsLimit}&limit={RecordsLimit}",
                        page == 0 ? "metrics_by_appliance_" + appliance.id + ".json" : $"metrics_by_appliance_{appliance.id}_{page}.json",

                        applianceMetricsRequest,
                        EntryDataTypes.Json,
                        progress.NextStepProgress("appliance metrics for " + appliance.id),
                        cancellationToken,
                        optional: false
                        );

                    await entries.Add(res.Consumable, cancellationToken);

                    // Make sure we have the entire context
                    isFinished = res.IsComplete ? 1u : 0u;
                }
                catch (PowerStoreConnectorException e)
                {
                    if (page == 0) throw;

                    Trace.Debug($"Failed to retrieve subsequent page {page}", e);
                    break;
                }
            }


            progress.Complete();
        }

        /// <summary>
        /// Asks the system to build a metrics archive and returns its JSON reply, which must be an
        /// object. Releases 3.x and later use metrics_archive/generate with an empty body; earlier
        /// releases use support_metrics_archive/generate.
        /// </summary>
        private async Task<JObject> MetricsArchive(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, Version softwareVersion)
        {
            var progress = new StepProgressHandler(progressReport, 2, Trace);
            JObject response = null;
            if (IsMajorVersion3OrHigher(softwareVersion))
            {
                response = (JObject)await PostJson(
                    "metrics_archive/generate",
                    new { },
                    progress.NextStepProgress("request metrics archive"),
                    cancellationToken,
                    optional: false);
            }
            else
            {
                // 172800 seconds is 48 hours, the span that the downloaded archive names refer to,
                // with a zero timezone offset.
                var request = new
                {
                    time_range_sec = 172800,
                    timezone_offset = 0
                };

                response = (JObject)await PostJson(
                    "support_metrics_archive/generate",
                    request,
                    progress.NextStepProgress("request metrics archive"),
                    cancellationToken,
                    optional: false);
            }

            progress.Complete();

            return response;
        }

        /// <summary>
        /// Single switch point between the 3.x+ and older API paths used throughout gathering.
        /// </summary>
        private bool IsMajorVersion3OrHigher(Version softwareVersion)
        {
            return softwareVersion.Major >= 3;
        }

        /// <summary>
        /// Only the major component is compared, so every 4.x release passes and every 5.x release
        /// fails.
        /// </summary>
        private bool IsSupportedVersion(Version softwareVersion)
        {
            return softwareVersion.Major <= MaxMajorVersionSupported;
        }

        /// <summary>
        /// Runs every collection step in a fixed order, each worth one progress step. On 3.x and
        /// later there are 16 steps: initialize, 14 resource lists and performance. Older releases
        /// add five list requests, which gives 21.
        /// </summary>
        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(consumer, nameof(consumer));

            Trace?.Debug("Gathering configuration/inventory...");

            // The software version read here decides which conditional resource lists are
            // requested below.
            PowerStoreInformation information = ((JToken)Information).ToObject<PowerStoreInformation>();
            // calculate gather progress steps, each have a weight of 1 step
            var gatherProgressSteps = (IsMajorVersion3OrHigher(information.SoftwareInstalled) ? 16 : 21); // count the steps from below (also more conditional steps)
            var gatherProgress = new StepProgressHandler(progress, gatherProgressSteps, Trace);

            // Refreshes the adaptor information before any resource is requested.
            await Initialize(gatherProgress.NextStepProgress(), cancellationToken); // one step

            await GatherPaginatedEntries(consumer, "software_installed", gatherProgress.NextStepProgress(), cancellationToken, optional: false); // one step
            await GatherPaginatedEntries(consumer, "appliance", "appliances", gatherProgress.NextStepProgress(), cancellationToken, optional: false); // one step
            // appliance_list_cma_view is requested only on releases before 3.x.
            if (!IsMajorVersion3OrHigher(information.SoftwareInstalled))
            {
                // one step
                await GatherPaginatedEntries(consumer, "appliance_list_cma_view", gatherProgress.NextStepProgress(), cancellationToken, optional: false);
            }
            await GatherPaginatedEntries(consumer, "volume", gatherProgress.NextStepProgress(), cancellationToken, optional: false); // one step
            await GatherPaginatedEntries(consumer, "file_system", gatherProgress.NextStepProgress(), cancellationToken, optional: false); // one step
            await GatherPaginatedEntries(consumer, "host", gatherProgress.NextStepProgress(), cancellationToken, optional: false); // one step
            await GatherPaginatedEntries(consumer, "hardware", gatherProgress.NextStepProgress(), cancellationToken, optional: false); // one step
            await GatherPaginatedEntries(consumer, "nas_server", gatherProgress.NextStepProgress(), cancellationToken, optional: false); // one step
            await GatherPaginatedEntries(consumer, "nfs_server", gatherProgress.NextStepProgress(), cancellationToken, optional: false); // one step
            await GatherPaginatedEntries(consumer, "cluster", gatherProgress.NextStepProgress(), cancellationToken, optional: false); // one step
            await GatherPaginatedEntries(consumer, "virtual_volume", gatherProgress.NextStepProgress(), cancellationToken, optional: false); // one step
            // These four list requests are also made only on releases before 3.x.
            if (!IsMajorVersion3OrHigher(information.SoftwareInstalled))
            {
                await GatherPaginatedEntries(consumer, "nas_volume", gatherProgress.NextStepProgress(), cancellationToken, optional: false); // one step

                // we don't do add "volume_metrics" and "file_system_metrics" because they are DEPRECATED in CMA in favour of volume_list_cma_view, and file_system_list_cma_view
                await GatherPaginatedEntries(consumer, "virtual_volume_list_cma_view", gatherProgress.NextStepProgress(), cancellationToken, optional: false); // one step
                await GatherPaginatedEntries(consumer, "file_system_list_cma_view", gatherProgress.NextStepProgress(), cancellationToken, optional: false); // one step
                await GatherPaginatedEntries(consumer, "volume_list_cma_view", gatherProgress.NextStepProgress(), cancellationToken, optional: false); // one step
            }

            await GatherPaginatedEntries(consumer, "ip_port", gatherProgress.NextStepProgress(), cancellationToken, optional: false); // one step
            await GatherPaginatedEntries(consumer, "fc_port", gatherProgress.NextStepProgress(), cancellationToken, optional: false); // one step
            await GatherPaginatedEntries(consumer, "eth_port", gatherProgress.NextStepProgress(), cancellationToken, optional: false); // one step
            // The query keeps only alerts whose state is not CLEARED. The separate file name stops
            // the query string from appearing in the saved file names, which become alert.json,
            // alert_1.json and so on.
            await GatherPaginatedEntries(consumer, "alert?state=neq.CLEARED", "alert", gatherProgress.NextStepProgress(), cancellationToken, optional: false);

            // Performance runs last and can throw after all inventory pages are already in the
            // consumer.
            await GatherPerformance(consumer, gatherProgress.NextStepProgress(), cancellationToken);

            // finish
            gatherProgress.Complete("configuration/inventory collection successful.");
        }

        /// <summary>
        /// Finalizer that disposes the connector when it implements IDisposable, logging the
        /// instance id first.
        /// </summary>
        ~PowerStoreAdaptor()
        {
            if (_restClient is IDisposable)
            {
                Trace.Debug("PowerStore Connection " + InstanceId + " being disposed.");
                (_restClient as IDisposable)?.Dispose();
            }
        }
    }
}
