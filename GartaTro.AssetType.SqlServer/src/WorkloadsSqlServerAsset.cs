/*
 * Plugs SQL Server configuration collection into the collector as an asset adaptor. Make builds
 * the object graph by hand from the session log and the JSON configuration. Gather accepts only
 * the "config" collection type and hands the work to the orchestrator, passing this adaptor as
 * owner of the temporary files.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Next.AssetType;
using GartaTro.AssetType.SqlServer.Interfaces;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.AssetType.SqlServer
{
    [AdaptorConfig("SQL_SERVER", "SQLServerWorkload", "SQL Server Workloads Collector")]
    public class WorkloadsSqlServerAsset : AssetAdaptorBase
    {
        private readonly IWorkloadsCollectionOrchestrator _workloadsCollectionOrchestrator;
        private readonly ITrace _logger;

        public WorkloadsSqlServerAsset(IAssetType assetType, JObject configuration, 
            IWorkloadsCollectionOrchestrator workloadsCollectionOrchestrator, ITrace logger) : base(assetType, configuration)
        {
            Enforce.NotNull(assetType, nameof(assetType));
            Enforce.NotNull(configuration, nameof(configuration));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(workloadsCollectionOrchestrator, nameof(workloadsCollectionOrchestrator));
            
            _logger = logger;
            _workloadsCollectionOrchestrator = workloadsCollectionOrchestrator;
        }

        public async override Task<BlockingCollection<IManifestEntry>> Gather(string collectionType, JObject config, IProgress<double> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNullOrWhitespace(collectionType, nameof(collectionType));
            Enforce.NotNull(progress, nameof(progress));

            var logMessagePrefix = WorkloadsCollectionUtility.GetLogMessagePrefix(nameof(Gather), nameof(WorkloadsSqlServerAsset));

            // Matching ignores case and surrounding whitespace, so " Config " is accepted. Any
            // other type is logged and rejected with InvalidOperationException.
            if (collectionType.ToLower().Trim() == "config")
            {
                _logger.Debug(logMessagePrefix + " - Collecting SQL config");

                return await _workloadsCollectionOrchestrator.RunConfigCollection(this, progress, cancellationToken);
            }

            _logger.Error(logMessagePrefix + " - Cannot gather collection type " + collectionType);

            throw new System.InvalidOperationException("Cannot gather collection type of " + collectionType);
        }

        /// <summary>
        /// The null checks run in order because assetType.Session.Log is reached step by step: each
        /// check guards the access that follows it.
        /// </summary>
        public static Task<IAssetAdaptor> Make(IAssetType assetType, JObject config, IProgress<double> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(progress, nameof(progress));
            Enforce.NotNull(assetType, nameof(assetType));
            Enforce.NotNull(assetType.Session, nameof(assetType.Session));
            Enforce.NotNull(assetType.Session.Log, nameof(assetType.Session.Log));
            Enforce.NotNull(config, nameof(config));

            var logger = assetType.Session.Log;
            // If the SqlServerConnectionOptions section is missing, the null options reach the
            // executor's Enforce.NotNull check below.
            var options = config.ToObject<WorkloadsSqlConnectionOptions>();

            var sqlQueryExecutor = new WorkloadsSqlQueryExecutor(logger, options.SqlServerConnectionOptions);
            // One executor is shared by all three readers, so every query uses the same connection
            // string, each on its own connection.
            var configCollection = new SqlConfigCollection(logger, new SqlInventoryReader(), new SqlSummaryReader(), sqlQueryExecutor, new SqlFilePathsReader());
            var workloadsCollectionOrchestrator = new WorkloadsCollectionOrchestrator(logger, configCollection);

            var adaptor = new WorkloadsSqlServerAsset(assetType, config, workloadsCollectionOrchestrator, logger);

            // Nothing here awaits, so the adaptor is wrapped in a task that is already complete.
            return Task.FromResult((IAssetAdaptor)adaptor);
        }
    }
}
