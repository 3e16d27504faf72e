/*
 * Adapts a SQL Server instance to the collector's asset model. Make deserializes the JSON
 * configuration and wires the object graph (query executor, the three SQL readers, the config
 * collection and the orchestrator) before constructing the asset. Gather then dispatches on the
 * collection type. For config collection only, it hands itself to the orchestrator as the adaptor
 * for the temporary files and returns the resulting manifest entries.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

using Collector.Common.Interfaces;
using Collector.Next;
using Collector.Next.AssetType;
using Collector.Next.Common;
using Collector.Next.Interfaces;
using Collector.Next.Manifest;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Interfaces;
using Newtonsoft.Json.Linq;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads
{
    [AdaptorConfig("SQL_SERVER", "SQLServerWorkload", "SQL Server Workloads Collector")]
    public class WorkloadsSqlServerAsset : AssetAdaptorBase
    {
        private readonly IWorkloadsCollectionOrchestrator _workloadsCollectionOrchestrator;
        private readonly ITrace _logger;

        public WorkloadsSqlServerAsset(IAssetType assetType, JObject configuration, 
            IWorkloadsCollectionOrchestrator workloadsCollectionOrchestrator,
            ITrace logger)
            : base(assetType, configuration)
        {
            assetType.NotNull(nameof(assetType));
            configuration.NotNull(nameof(configuration));
            logger.NotNull(nameof(logger));
            workloadsCollectionOrchestrator.NotNull(nameof(workloadsCollectionOrchestrator));

            _logger = logger;
            _workloadsCollectionOrchestrator = workloadsCollectionOrchestrator;
        }

        public override async Task<BlockingCollection<IManifestEntry>> Gather(string collectionType, JObject config, IProgress<double> progress, CancellationToken cancellationToken)
        {
            collectionType.NotNullOrWhitespace(nameof(collectionType));
            progress.NotNull(nameof(progress));

            var logMessagePrefix = WorkloadsCollectionUtility.GetLogMessagePrefix(nameof(Gather), nameof(WorkloadsSqlServerAsset));
            
            // Matching ignores case and surrounding spaces, so " Config " is accepted; any other
            // type is logged and rejected with InvalidOperationException.
            if (collectionType.ToLower().Trim() == "config")
            {
                _logger.Debug(logMessagePrefix + " - Collecting SQL config");
                // The asset passes itself so the orchestrator can create its temporary files
                // against this adaptor.
                return await _workloadsCollectionOrchestrator.RunConfigCollection(this, progress, cancellationToken);
            }

            _logger.Error(logMessagePrefix + " - Cannot gather collection type " + collectionType);
            throw new InvalidOperationException("Cannot gather collection type of " + collectionType);
        }

        public static Task<IAssetAdaptor> Make(IAssetType assetType, JObject config, IProgress<double> progress, CancellationToken cancellationToken)
        {
            progress.NotNull(nameof(progress));
            assetType.NotNull(nameof(assetType));
            assetType.Session.NotNull(nameof(assetType.Session));
            assetType.Session.Log.NotNull(nameof(assetType.Session.Log));
            config.NotNull(nameof(config));

            var log = assetType.Session.Log;
            // The whole config JSON is read as WorkloadsSqlConnectionOptions, but only its
            // SqlServerConnectionOptions part is used here. A missing part reaches the executor's
            // null check.
            var collectorConfigOptions = config.ToObject<WorkloadsSqlConnectionOptions>();

            var workloadSqlQueryExecutor = new WorkloadsSqlQueryExecutor(log, collectorConfigOptions.SqlServerConnectionOptions);
            // Arguments follow the constructor's order: inventory reader, summary reader,
            // executor, then file paths reader.
            var sqlConfigCollection 
                = new SqlConfigCollection(log, new SqlInventoryReader(), new SqlSummaryReader(), workloadSqlQueryExecutor, new SqlFilePathsReader());
            var workLoadsCollectionOrchestrator = new WorkloadsCollectionOrchestrator(log, sqlConfigCollection);
            
            var workloadsSqlServerAsset = new WorkloadsSqlServerAsset(assetType, config, workLoadsCollectionOrchestrator, log);
            // Nothing here awaits, so the adaptor is returned as an already completed task.
            return Task.FromResult((IAssetAdaptor) workloadsSqlServerAsset);

        }
    }
}
