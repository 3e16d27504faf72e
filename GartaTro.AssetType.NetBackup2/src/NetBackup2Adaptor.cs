/*
 * Collects NetBackup configuration into a manifest, and each fetched JSON body becomes one entry
 * passed to the consumer. GatherAsync first calls Initialize; InitializationCallback is the
 * override that logs the connector in. It then fetches server info and hosts as required single
 * files, and licensing capacity and retention levels as optional ones. It pages through disk pools
 * (optional), then catalog images and jobs filtered to a recent day window. Logout runs in a
 * finally block only after Initialize has returned. It uses CancellationToken.None, so a cancelled
 * gather still ends the session.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.AssetType.NetBackup2.Config;
using GartaTro.AssetType.NetBackup2.Helpers;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using GartaTro.AssetType.NetBackup2.Models;

namespace GartaTro.AssetType.NetBackup2
{
    [AdaptorConfig("NETBACKUP_2",
                   "NetBackup_2",
                   "NetBackup_2 Asset collector",
                   AdaptorFlag.None,
                   null,
                   @"{'ConfigClass':'GartaTro.AssetType.NetBackup2.Config.NetBackup2Config, GartaTro.AssetType.NetBackup2, Version=1.0.0.0', 
                       'GatherTypes':[
                        {'GatherType':'config', 'OptionsClass': null}
                       ]
                      }")]

    public class NetBackup2Adaptor : AssetAdaptorBase
    {
        private readonly NetBackup2Information _assetInfo;
        private readonly INetBackup2Connector _connection;
        private readonly NetBackup2Config _config;


        public NetBackup2Adaptor(IAssetType assetType, NetBackup2Config config) : base(assetType, null)
        {
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.Username, nameof(config.Username));
            Enforce.NotNullOrWhitespace(config.Host, nameof(config.Host));
            Enforce.NotNull(config.Password, nameof(config.Password));

            _config = config;

            TargetFolder = "Collection";


            // The connector builds its base URL from config.Host at this point, so a Host changed
            // later does not reach it.
            _connection = new NetBackup2Connector(Trace, config);

            _assetInfo = new NetBackup2Information
            {
                Host = config.Host,
                User = config.Username
            };

            Trace.Debug($"New instance of NetBackup2Adaptor created.");
        }

        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(consumer, nameof(consumer));
            Enforce.NotNull(progress, nameof(progress));

            Trace.Info("Collecting Configuration...");
            var resultProgress = new StepProgressHandler(progress, 10, Trace);
            // Initialize the connection and log in
            await Initialize(resultProgress.NextStepProgress("Initialize"), cancellationToken);
            try
            {

            // The host is stored as a JSON string literal; for a host of nbu01 the entry text is
            // "nbu01" with the quotes.
            await consumer.Add((await MakeManifestEntry<MemoryBlob>("host.json", EntryDataTypes.Json, $"\"{_assetInfo.Host}\"")), cancellationToken);

            // Get server configuration
            Stream securityServerInfoStream = await _connection.GetStream("security/serverinfo", resultProgress.NextStepProgress("security/serverinfo"), cancellationToken, false);
            // Server info is required. A failure throws and ends the gather, and Logout still
            // runs.
            await consumer.Add((await MakeManifestEntry<TempFile>("security_server_info.json", EntryDataTypes.Json, securityServerInfoStream)), cancellationToken);


            // Get license capacity
            Stream licensingCapacityServerInfoStream = await _connection.GetStream("/licensing/capacity", resultProgress.NextStepProgress("/licensing/capacity"), cancellationToken, true);
            // The licensing fetch is optional: any failure except 401 gives null, and no entry is
            // added.
            if (licensingCapacityServerInfoStream != null)
            {
                await consumer.Add((await MakeManifestEntry<TempFile>("licensing_capacity.json", EntryDataTypes.Json, licensingCapacityServerInfoStream)), cancellationToken);
            }

            // Get host list
            Stream hostsStream = await _connection.GetStream("/config/hosts", resultProgress.NextStepProgress("/config/hosts"), cancellationToken, false);
            // The host list is required, as is server info.
            await consumer.Add((await MakeManifestEntry<TempFile>("config_hosts.json", EntryDataTypes.Json, hostsStream)), cancellationToken);

            // Get retention Level
            Stream retentionLevelStream = await _connection.GetStream("/config/retentionlevels", resultProgress.NextStepProgress("/config/retentionlevels"), cancellationToken, true);
            // Retention levels are optional, as is licensing; a null stream means no entry is
            // added.
            if (retentionLevelStream != null)
            {
                await consumer.Add((await MakeManifestEntry<TempFile>("config_retention_levels.json", EntryDataTypes.Json, retentionLevelStream)), cancellationToken);
            }

            // Get storage disk pools
            await Paginate(endpoint: "/storage/disk-pools",
                           fileName: "storage_disk_pools",
                           consumer: consumer,
                           stepProgressHandler: resultProgress,
                           cancellationToken: cancellationToken,
                           optional: true);

            // Get images catalog for the configured number of days
            await Paginate(endpoint: "/catalog/images",
                           fileName: "catalog_images",
                           consumer: consumer,
                           stepProgressHandler: resultProgress,
                           cancellationToken: cancellationToken,
                           filter: CreateLast60DaysFilter("backupTime"));

            // Get jobs for the configured number of days
            await Paginate(endpoint: "/admin/jobs",
                           fileName: "admin_jobs",
                           consumer: consumer,
                           stepProgressHandler: resultProgress,
                           cancellationToken: cancellationToken,
                           filter: CreateLast60DaysFilter("startTime"));

            }
            finally
            {
                await _connection.Logout(progress, CancellationToken.None);
            }

            // This is reached only when every required fetch succeeded; any exception skips these
            // lines once Logout has run.
            resultProgress.Complete("Initialization Complete");
            Trace.Info("Configuration Collected successfully.");
        }

        /// <summary>
        /// Logs in and returns the host and user serialized as a JObject with Host and User
        /// properties.
        /// </summary>
        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Debug("Initializing NetBackup2 Adaptor...");

            await _connection.Login(progress, cancellationToken);

            Trace.Debug("NetBackup2 Adaptor is initialized.");

            return JObject.FromObject(_assetInfo);
        }

        /// <summary>
        /// Fetches the first page as a string so the total count can be read, stores it, and then
        /// fetches the later pages as streams until the offset reaches that count. For example,
        /// with PageSize 100 and a count of 250, page 1 uses offset 0, and offsets 100 and 200 give
        /// pages 2 and 3. Offset 300 stops the loop, leaving fileName_1 to fileName_3.
        /// </summary>
        private async Task Paginate(string endpoint, string fileName, IManifestConsumer consumer, StepProgressHandler stepProgressHandler, CancellationToken cancellationToken, bool optional = false, string filter = null)
        {
            var pageSize = _config.PageSize;
            var pageIndex = 1;
            var offsetIndex = (pageIndex - 1) * pageSize;

            var uri = BuildPageUri(endpoint, pageSize, offsetIndex, filter);
            var responsePageString = await _connection.GetString(uri, stepProgressHandler.NextStepProgress(uri), cancellationToken, optional);

            // Only an optional first page may be missing. Later pages are fetched with optional
            // left false, so their failures throw.
            if (optional && responsePageString == null)
            {
                return;
            }

            await consumer.Add((await MakeManifestEntry<TempFile>($"{fileName}_{pageIndex}.json", EntryDataTypes.Json, responsePageString)), cancellationToken);

            pageIndex++;
            offsetIndex = (pageIndex - 1) * pageSize;

            // Only meta.pagination.count is read here; the rest of the page stays in the stored
            // entry, unparsed.
            var responsePage = JsonConvert.DeserializeObject<ResponsePage>(responsePageString);
            var totalCount = responsePage.Meta.Pagination.Count;

            // With a count of 0, or any count up to pageSize, the loop never runs and only page 1
            // is stored.
            while (offsetIndex < totalCount)
            {
                uri = BuildPageUri(endpoint, pageSize, offsetIndex, filter);
                var responsePageStream = await _connection.GetStream(uri, stepProgressHandler.NextStepProgress(uri), cancellationToken);
                await consumer.Add((await MakeManifestEntry<TempFile>($"{fileName}_{pageIndex}.json",
                                                            EntryDataTypes.Json,
                                                            responsePageStream)),
                                   cancellationToken);

                pageIndex++;
                offsetIndex = (pageIndex - 1) * pageSize;
            }
        }

        private static string BuildPageUri(string endpoint, int pageSize, int offset, string filter = null)
        {
            // The brackets are URL-encoded so the server receives page[limit] and page[offset].
            // For example, /admin/jobs with size 100 and offset 200 gives
            // /admin/jobs?page%5Blimit%5D=100&page%5Boffset%5D=200. A filter, when given, follows
            // after another ampersand.
            return filter == null ? $"{endpoint}?page%5Blimit%5D={pageSize}&page%5Boffset%5D={offset}"
                                  : $"{endpoint}?page%5Blimit%5D={pageSize}&page%5Boffset%5D={offset}&{filter}";
        }

        private string CreateLast60DaysFilter(string propertyName)
        {
            // Selects items whose property is on or after the UTC instant DaysCount days ago,
            // formatted to the second with a literal T and Z. The instant is taken at each call,
            // so the catalog and job filters are computed separately.
            return $"filter={propertyName} ge {DateTime.UtcNow.AddDays(-_config.DaysCount):yyyy-MM-ddTHH:mm:ssZ}";
        }
    }
}
