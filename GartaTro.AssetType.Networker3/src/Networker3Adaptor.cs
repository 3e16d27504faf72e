/*
 * Collects configuration and history data from a backup server's REST endpoints and hands each
 * response to a manifest consumer as a JSON entry. GatherAsync runs a fixed sequence:
 * initialization, which tests authentication, and then one section per endpoint, each advancing a
 * shared step progress handler once. Backup and job history is fetched in two stages.
 * IssueSlimRequest first walks back from now in time windows that grow or shrink with the result
 * count, asking only for the date property. Paginate then sorts those dates, slices them into
 * pages of PageSize and requests each page by its date range, dropping ids already seen on the
 * previous page. The server statistics response also supplies the version that decides whether the
 * wellevex systems endpoint is called.
 */
using GartaTro.AssetType.Networker3.Config;
using GartaTro.AssetType.Networker3.Helpers;
using GartaTro.AssetType.Networker3.Models;
using GartaTro.AssetType.Networker3.Models.Responses;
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
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Networker3
{
    /// <summary>
    /// Registers the adaptor as NETWORKER_3 with one 'config' gather type, and names
    /// Networker3Config as its configuration class.
    /// </summary>
    [AdaptorConfig(
    adaptorType: "NETWORKER_3",
    name: "Networker_3",
    description: "Networker_3 Asset collector",
    flags: AdaptorFlag.None,
    relatedTypes: null,
    config:
    @"{'ConfigClass':'GartaTro.AssetType.Networker3.Config.Networker3Config, GartaTro.AssetType.Networker3, Version=1.0.0.0', 
                       'GatherTypes':[
                        {'GatherType':'config', 'OptionsClass': null}
                       ]
                      }")]
    public class Networker3Adaptor : AssetAdaptorBase
    {
        /// <summary>
        /// For some reason wellevex systems call is failing for networker version lower than the one bellow
        /// (should not be called for these versions)
        /// </summary>
        private const int WelleVexSupportedNetWorkerVersion = 19;
        /// <summary>
        /// Supplies the page size, the day count and the slim-request window and threshold settings
        /// used by the pagination code.
        /// </summary>
        private readonly Networker3Config _config;
        /// <summary>
        /// Every request in GatherAsync, Paginate and IssueSlimRequest goes through this one
        /// connector.
        /// </summary>
        private readonly INetworker3Connector _connection;
        /// <summary>
        /// Built from config only, and returned as JSON by InitializationCallback.
        /// </summary>
        private readonly Networker3Information _assetInfo;

        /// <summary>
        /// Rejects a null config, a blank username or host, and a null password before any
        /// connector is built, so a bad config fails here rather than at the first request.
        /// </summary>
        public Networker3Adaptor(IAssetType assetType, Networker3Config config) : base(assetType, null)
        {
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.Username, nameof(config.Username));
            Enforce.NotNullOrWhitespace(config.Host, nameof(config.Host));
            Enforce.NotNull(config.Password, nameof(config.Password));
            _config = config;
            TargetFolder = "Collection";
            _connection = new Networker3Connector(Trace, _config);
            _assetInfo = new Networker3Information { Host = _config.Host, User = _config.Username };
            Trace.Debug($"New instance of {nameof(Networker3Adaptor)} created.");
        }

        /// <summary>
        /// Sections run strictly in order and a failing request ends the whole gather, except the
        /// devices section, whose errors are logged and skipped.
        /// </summary>
        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(consumer, nameof(consumer));
            Enforce.NotNull(progress, nameof(progress));

            Trace.Info("Collecting Configuration...");

            // This is the number of steps the progress handler is sized for, one for each
            // step GatherAsync advances.
            const int numberOfSteps = 17;
            var progressHandler = new StepProgressHandler(progress, numberOfSteps, Trace);

            // Runs before any endpoint call so authentication is tested first.
            await Initialize(progressHandler.NextStepProgress("Initialize"), cancellationToken);

            #region host
            // The host is wrapped in double quotes so the entry body is a JSON string value rather
            // than raw text.
            await consumer.Add(await MakeManifestEntry<MemoryBlob>("host.json", EntryDataTypes.Json, "\"" + _assetInfo.Host + "\""), cancellationToken);
            #endregion

            #region latest backups
            var backupsProgressDetails = progressHandler.NextStepProgress("Latest 60 days of Backups");

            // Backups are filtered and sorted by saveTime, with the inclusive date range.
            await Paginate<Backup>("backups", "saveTime", (b => b.SaveTime), consumer, backupsProgressDetails, cancellationToken);
            #endregion

            #region licences
            var licensesStream = await _connection.GetStream(request: "licenses", progressHandler.NextStepProgress("Licenses"), cancellationToken);
            await consumer.Add(await MakeManifestEntry<TempFile>("licenses.json", EntryDataTypes.Json, licensesStream), cancellationToken);
            #endregion

            #region jobs
            var jobsProgressDetails = progressHandler.NextStepProgress("Latest 60 days of jobs");

            // Jobs use the exclusive mode, in which every date range is widened by one second on
            // each side.
            await Paginate<Job>("jobs", "startTime", (j => j.StartTime), consumer, jobsProgressDetails, cancellationToken, true);
            #endregion

            #region clients
            var clientsStream = await _connection.GetStream(request: "clients?type=advanced", progressHandler.NextStepProgress("clients"), cancellationToken);
            await consumer.Add(await MakeManifestEntry<TempFile>("clients.json", EntryDataTypes.Json, clientsStream), cancellationToken);
            #endregion

            #region server statistics
            var serverStatisticsStream = await _connection.GetStream("serverstatistics", progressHandler.NextStepProgress("Server Statistics"), cancellationToken);
            await consumer.Add(await MakeManifestEntry<TempFile>("server_statistics.json", EntryDataTypes.Json, serverStatisticsStream), cancellationToken);
            #endregion

            #region wellevex systems
            // Must come after the stream is handed to the consumer, because disposing the reader
            // in GetVersion also disposes serverStatisticsStream.
            var version = GetVersion(serverStatisticsStream);
            if (version.Major >= WelleVexSupportedNetWorkerVersion)
            {
                var welleVexSystemsStream = await _connection.GetStream("wellevexsystems",
                    progressHandler.NextStepProgress("WelleVex Systems"), cancellationToken);
                await consumer.Add(
                    await MakeManifestEntry<TempFile>("wellevex_systems.json", EntryDataTypes.Json,
                        welleVexSystemsStream), cancellationToken);
            }
            else
            {
                // The skipped branch still advances one step, so the count of 17 steps holds on
                // both paths.
                progressHandler.NextStepProgress($"WelleVex Systems endpoint call skipped as version is {version}");
            }
            #endregion

            #region volumes
            var volumesStream = await _connection.GetStream(request: "volumes", progressHandler.NextStepProgress("Volumes"), cancellationToken);
            await consumer.Add(await MakeManifestEntry<TempFile>("volumes.json", EntryDataTypes.Json, volumesStream), cancellationToken);
            #endregion

            #region storage nodes
            var storageNodesStream = await _connection.GetStream(request: "storagenodes", progressHandler.NextStepProgress("Storage Nodes"), cancellationToken);
            await consumer.Add(await MakeManifestEntry<TempFile>("storagenodes.json", EntryDataTypes.Json, storageNodesStream), cancellationToken);
            #endregion

            #region pools
            var poolsStream = await _connection.GetStream(request: "pools", progressHandler.NextStepProgress("Pools"), cancellationToken);
            await consumer.Add(await MakeManifestEntry<TempFile>("pools.json", EntryDataTypes.Json, poolsStream), cancellationToken);
            #endregion

            #region devices
            // A failure here is logged and the gather goes on without devices.json; the progress
            // step has already advanced, because the argument is evaluated before GetStream runs.
            try
            {
                var devicesStream = await _connection.GetStream(request: "devices", progressHandler.NextStepProgress("Devices"), cancellationToken);
                await consumer.Add(await MakeManifestEntry<TempFile>("devices.json", EntryDataTypes.Json, devicesStream), cancellationToken);
            }
            catch (Exception exception)
            {
                Trace.Error(exception.Message, exception);
            }
            #endregion

            #region directives
            var directivesStream = await _connection.GetStream(request: "directives", progressHandler.NextStepProgress("Directives"), cancellationToken);
            await consumer.Add(await MakeManifestEntry<TempFile>("directives.json", EntryDataTypes.Json, directivesStream), cancellationToken);
            #endregion

            #region schedules
            var schedulesStream = await _connection.GetStream(request: "schedules", progressHandler.NextStepProgress("Schedules"), cancellationToken);
            await consumer.Add(await MakeManifestEntry<TempFile>("schedules.json", EntryDataTypes.Json, schedulesStream), cancellationToken);
            #endregion

            #region protected vms
            var protectedVmsFilteredStream = await _connection.GetStream(request: "evteto/protectedvms?fl=name",
                progressHandler.NextStepProgress("Protected VMs"), cancellationToken);
            // Only the item count is kept: the response is reduced to an object with a single
            // count field.
            var items = ExtractItemsCount(protectedVmsFilteredStream);
            await consumer.Add(await MakeManifestEntry<TempFile>("protected_vms.json", EntryDataTypes.Json, items), cancellationToken);
            #endregion

            #region license configurations
            var licenseConfigurationsStream = await _connection.GetStream(request: "licenseconfig", progressHandler.NextStepProgress("License Configurations"), cancellationToken, isNullable: true);
            await consumer.Add(await MakeManifestEntry<TempFile>("license_configuration.json", EntryDataTypes.Json, licenseConfigurationsStream), cancellationToken);
            #endregion

            #region server configurations
            var serverConfigurationsStream = await _connection.GetStream("serverconfig", progressHandler.NextStepProgress("Server Configurations"), cancellationToken);
            await consumer.Add(await MakeManifestEntry<TempFile>("server_configuration.json", EntryDataTypes.Json, serverConfigurationsStream), cancellationToken);
            #endregion

            #region protection policies
            var protectionPoliciesStream = await _connection.GetStream("protectionpolicies", progressHandler.NextStepProgress("Protection Policies"), cancellationToken);
            await consumer.Add(await MakeManifestEntry<TempFile>("protection_policies.json", EntryDataTypes.Json, protectionPoliciesStream), cancellationToken);
            #endregion

            Trace.Info("Configurations Collected successfully.");
        }

        /// <summary>
        /// Fails through TestAuthentication if the credentials are rejected; otherwise returns the
        /// host and user as a JObject.
        /// </summary>
        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Debug("Initializing Networker3 Adaptor...");

            await _connection.TestAuthentication(progress, cancellationToken);

            Trace.Debug("Networker3 Adaptor is initialized.");
            return JObject.FromObject(_assetInfo);
        }

        /// <summary>
        /// Issues one slim date-only query for the whole window, then fetches full pages by date
        /// range and writes each page as its own entry. With a slim count of 0, pageCount is 0 and
        /// no entries are written.
        /// </summary>
        private async Task Paginate<T>(
            string endPoint,
            string datePropertyName,
            Func<T, DateTime?> datePropertySelector,
            IManifestConsumer consumer,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken,
            bool isFilterExclusive = false)
        {
            var pageSize = _config.PageSize;

            // Two sub-steps: the slim request, and then the pagination, which is split again per
            // page.
            var stepProgressHandler = new StepProgressHandler(progress, 2, Trace);
            var issueSlimRequestProgress = stepProgressHandler.NextStepProgress($"Issuing slim request for {endPoint}");
            var slimResponse = await IssueSlimRequest<T>(endPoint, datePropertyName, issueSlimRequestProgress, cancellationToken, isFilterExclusive);

            // Deferred query: the dates are sorted ascending, and page N is later taken as the Nth
            // block of pageSize values.
            var dateValues = slimResponse.Items
                .OrderBy(datePropertySelector)
                .Select(datePropertySelector);

            // For example, Count 250 with PageSize 100 gives Ceiling(2.5) = 3 pages, the last
            // holding dates 201 to 250.
            var pageCount = (int)Math.Ceiling((double)slimResponse.Count / pageSize);

            var paginationDetails = stepProgressHandler.NextStepProgress($"Paginating {endPoint}");
            var paginationProgressHandler = new StepProgressHandler(paginationDetails, pageCount, Trace);

            // Null on the first page, so nothing is filtered there; after that it holds the ids of
            // the page just written.
            HashSet<string> previousPageIds = null;

            var pageNumber = 1;
            while (pageNumber <= pageCount)
            {
                // Adjacent pages can share a boundary timestamp, so the same item may be returned
                // by two consecutive range queries.
                var (from, to) = GetCurrentPageBoundaries(dateValues, pageNumber, pageSize, isFilterExclusive);
                var dateRange = BuildDateRange(from, to);
                // The query has the form endpoint?q=property:['from' TO 'to'].
                var request = $"{endPoint}?q={datePropertyName}:{dateRange}";

                var requestProgress = paginationProgressHandler.NextStepProgress($"Grabbing {endPoint} for interval {dateRange}");
                var response = await _connection.GetString(request, requestProgress, cancellationToken).ConfigureAwait(false);

                var jsonPage = JsonConvert.DeserializeObject<JObject>(response);

                if (previousPageIds != null)
                {
                    RemoveRepeatedItems(endPoint, jsonPage, previousPageIds);
                    // Re-serialized only when items may have been removed; the first page is
                    // stored exactly as received.
                    response = jsonPage.ToString(Formatting.None);
                }

                // Taken after the removal, so the set holds the ids of this page as it was
                // written.
                previousPageIds = jsonPage.SelectTokens($"$.{endPoint}[*].id").Values<string>().ToHashSet();

                // Entries are named after the endpoint and the page number, starting at 1, e.g.
                // jobs_1.json.
                var item = await MakeManifestEntry<TempFile>($"{endPoint}_{pageNumber}.json", EntryDataTypes.Json, response).ConfigureAwait(false);
                await consumer.Add(item, cancellationToken).ConfigureAwait(false);
                pageNumber++;
            }
        }

        /// <summary>
        /// Removes from the array under the endpoint's name every element whose id was on the
        /// previous page, and keeps the page's "count" field equal to what remains.
        /// </summary>
        private static void RemoveRepeatedItems(string endPoint, JObject pageObject, HashSet<string> previousPageIds)
        {
            var pageObjectChildren = pageObject[endPoint];

            // Walks from the end so that removing an element does not shift the elements still to
            // be visited.
            for (var i = pageObjectChildren.Count() - 1; i >= 0; i--)
            {
                var child = pageObjectChildren.ElementAt(i);
                var id = child.SelectToken("$.id").Value<string>();
                if (previousPageIds.Contains(id))
                {
                    child.Remove();
                    // The count drops by one per removed item, so a page of 100 with 3 repeats
                    // reports 97.
                    pageObject["count"] = pageObject["count"].Value<int>() - 1;
                }
            }
        }

        /// <summary>
        /// Walks back from now to now minus DaysCount in consecutive windows, requesting only the
        /// date property, and sums the counts and items. Each window ends where the previous one
        /// started. Its length doubles or halves with the result size, and it shrinks when a
        /// request times out.
        /// </summary>
        private async Task<SlimResponse<T>> IssueSlimRequest<T>(string endpoint, string datePropertyName, IProgress<IProgressDetails> progressDetails, CancellationToken cancellationToken, bool isExclusive)
        {
            /* 
             * calculate the according search range for request backups, jobs: 
             * from hours before exact time now to exact time now, 
             * therefore we have to limit data range so we fit in request timeout
             */
            var days = _config.DaysCount;
            var hours = _config.SlimRequestStartDurationInHours;
            var now = DateTime.UtcNow;
            // Lower bound of the walk; AdjustFromDate clamps every window start to it.
            var minDate = now.AddDays(-days);

            // The first window spans SlimRequestStartDurationInHours hours, ending now.
            var from = now.AddHours(-hours);
            var to = now;

            var slimResponseTotal = new SlimResponse<T>
            {
                Items = new List<T>()
            };

            // Once set, ExponentialBackoff stops resizing windows, so later windows keep the
            // halved length.
            bool recoverableTimeoutOccured = false;

            // From never drops below minDate except for the one-second widening, so the break
            // below ends the walk.
            while (from >= minDate)
            {
                // In exclusive mode the upper end moves one second later, so an item stamped
                // exactly at the previous window's start is still matched. The very last window
                // also moves its start one second earlier to include minDate itself.
                if (isExclusive)
                {
                    to = to.AddSeconds(1);

                    if (from == minDate)
                    {
                        from = from.AddSeconds(-1);
                    }
                }

                var dateRange = BuildDateRange(from, to);
                // The fl parameter limits each returned item to the date property, which keeps
                // these responses small.
                var endPointWithFilter = $"{endpoint}?fl={datePropertyName}&q={datePropertyName}:{dateRange}";
                try
                {
                    var responseObject = JsonConvert.DeserializeObject<JObject>(await _connection.GetString(endPointWithFilter, progressDetails, cancellationToken).ConfigureAwait(false));

                    var count = responseObject["count"].Value<int>();

                    Trace.Debug($"Found {count} {endpoint} for the {hours} hour interval {dateRange}.");

                    if (count > 0)
                    {
                        // Items are added only when the count is positive, so an empty window adds
                        // nothing.
                        slimResponseTotal.Items.AddRange(responseObject[endpoint].ToObject<List<T>>());
                        slimResponseTotal.Count += count;
                    }

                    // Stops once the window that reached minDate has been processed. Otherwise the
                    // next window is computed, e.g. with start 6h and threshold 1000, a count of
                    // 200 doubles the length to 12h, covering now-18h to now-6h.
                    if (from <= minDate)
                    {
                        break;
                    }

                    (hours, from, to) = ExponentialBackoff(count, hours, from, minDate, recoverableTimeoutOccured);
                }
                catch (TimeoutException timeoutException)
                {
                    // A timeout is retried only while the window is longer than the starting
                    // length; at or below it the exception propagates.
                    Trace.Error(timeoutException.Message, timeoutException);

                    if (hours > _config.SlimRequestStartDurationInHours)
                    {
                        recoverableTimeoutOccured = true;
                        hours /= 2;
                        // Passing a negative value moves from later by the halved length, while to
                        // stays put: a 24h window that timed out becomes the last 12h of the same
                        // interval.
                        from = AdjustFromDate(hours * -1, from, minDate);

                        Trace.Debug($"Retrying {endpoint} for the {hours} hour interval {dateRange}.");
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            return slimResponseTotal;
        }

        /// <summary>
        /// Writes both bounds as-is with a literal Z, so callers must pass UTC values.
        /// </summary>
        private static string BuildDateRange(DateTime from, DateTime to)
        {
            return $"[{string.Format("'{0:yyyy-MM-ddTHH:mm:ssZ}' TO '{1:yyyy-MM-ddTHH:mm:ssZ}'", from, to)}]";
        }

        /// <summary>
        /// Takes the first and last sorted dates of the page as the range bounds; with the
        /// exclusive flag they are widened by one second so items at the exact bounds are matched.
        /// </summary>
        private static (DateTime fromTime, DateTime toTime) GetCurrentPageBoundaries(IEnumerable<DateTime?> dateValues, int pageNumber, int pageSize, bool isFilterExclusive)
        {
            var pageTimeValues = dateValues
                .Skip(pageSize * (pageNumber - 1))
                .Take(pageSize);

            // Converted to UTC because BuildDateRange adds the Z suffix without converting.
            var fromTime = pageTimeValues.First().Value.ToUniversalTime();
            var toTime = pageTimeValues.Last().Value.ToUniversalTime();

            if (isFilterExclusive)
            {
                fromTime = fromTime.AddSeconds(-1);
                toTime = toTime.AddSeconds(1);
            }

            return (fromTime, toTime);
        }

        /// <summary>
        /// Outside of recovery mode, a count above SlimRequestThreshold halves the window and any
        /// other count doubles it. The next window ends at the current start and begins that many
        /// hours earlier, clamped to minDate.
        /// </summary>
        private (float hours, DateTime from, DateTime to) ExponentialBackoff(int responseCount, float hours, DateTime from, DateTime minDate, bool recoverableTimeoutOccured)
        {
            var requestSizeThreshold = _config.SlimRequestThreshold;

            if (!recoverableTimeoutOccured)
            {
                hours = responseCount > requestSizeThreshold ? hours / 2 : hours * 2;
            }

            // The next window ends where the current one began, so the windows tile the range
            // without gaps.
            var to = from;

            from = AdjustFromDate(hours, from, minDate);

            return (hours, from, to);
        }

        /// <summary>
        /// Moves from earlier by the given hours, or later if the value is negative, and never
        /// returns a value before minDate.
        /// </summary>
        private static DateTime AdjustFromDate(float hours, DateTime from, DateTime minDate)
        {
            from = from.AddHours(-hours);

            if (from < minDate)
            {
                from = minDate;
            }

            return from;
        }

        /// <summary>
        /// Reads the top-level "version" string from the stream and keeps the first run of up to
        /// four dot-separated numeric parts.
        /// </summary>
        private Version GetVersion(Stream stream)
        {
            using (var textReader = new StreamReader(stream, Encoding.UTF8))
            {
                // Rewinds so the whole JSON is read no matter where earlier reads left the stream.
                stream.Position = 0;
                var content = textReader.ReadToEnd();
                var version = JObject.Parse(content).SelectToken("version").Value<string>();
                // The five-second timeout bounds the regex evaluation time.
                var regex = new Regex(@"(\d+\.)?(\d+\.)?(\d+\.)?(\*|\d+)", RegexOptions.None, TimeSpan.FromSeconds(5));
                return new Version(regex.Match(version).Value);
            }
        }

        /// <summary>
        /// Replaces the full response with {"count": n}, taken from its top-level count. The stream
        /// is disposed along with the reader.
        /// </summary>
        private string ExtractItemsCount(Stream stream)
        {
            using (var textReader = new StreamReader(stream, Encoding.UTF8))
            {
                stream.Position = 0;
                var content = textReader.ReadToEnd();
                var itemsCount = JObject.Parse(content).SelectToken("count").Value<int>();
                return JObject.FromObject(new { count = itemsCount }).ToString();
            }
        }
    }
}
