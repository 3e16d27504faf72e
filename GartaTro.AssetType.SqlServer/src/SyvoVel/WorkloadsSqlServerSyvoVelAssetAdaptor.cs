/*
 * Adaptor that gathers SQL Server configuration or performance data over WMI. Make builds the full
 * object graph from the configuration. It reads WMI connection options, looks up the SQL
 * management namespace, and creates one machine searcher and one SQL searcher. These searchers
 * feed the collection handler, the config, performance and metadata collections, and finally the
 * orchestrator. Gather checks its inputs and cancellation, then sends the request to the
 * orchestrator's config or performance run according to the collection type. Any other type is
 * logged and rejected.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using GartaTro.AssetType.SqlServer.Interfaces;
using GartaTro.AssetType.SqlServer.SyvoVel.Interfaces;
using GartaTro.AssetType.SqlServer.Performance;
using GartaTro.AssetType.SqlServer.WmiHelper;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;

namespace GartaTro.AssetType.SqlServer.SyvoVel
{
    [AdaptorConfig("SQL_SERVER_01",
        "SQLServerWorkloadV2",
        "SQL Server Workloads Collector Version 2")]
    public class WorkloadsSqlServerSyvoVelAssetAdaptor : AssetAdaptorBase
    {
        private readonly IWorkloadsSyvoVelCollectionOrchestrator _workloadsOpCollectionOrchestrator;
        private readonly ITrace _logger;

        public WorkloadsSqlServerSyvoVelAssetAdaptor(IAssetType assetType, JObject configuration, IWorkloadsSyvoVelCollectionOrchestrator workloadsOpCollectionOrchestrator, ITrace logger) : base(assetType, configuration)
        {
            Enforce.NotNull(assetType, "assetType");
            Enforce.NotNull(configuration, "configuration");
            Enforce.NotNull(logger, "logger");
            Enforce.NotNull(workloadsOpCollectionOrchestrator, "workloadsOpCollectionOrchestrator");
            _logger = logger;
            _workloadsOpCollectionOrchestrator = workloadsOpCollectionOrchestrator;
        }

        public override async System.Threading.Tasks.Task<BlockingCollection<IManifestEntry>> Gather(string collectionType, JObject gatheringOptions, IProgress<double> progress, CancellationToken cancellationToken)
        {
            // Validation runs before the cancellation check, so bad arguments are reported even
            // when the operation is already cancelled.
            var validatedOptions = ValidateGatherInputParameters(collectionType, gatheringOptions, progress);

            // Stops with OperationCanceledException before any collection work starts.
            if (cancellationToken.IsCancellationRequested)
            {
                cancellationToken.ThrowIfCancellationRequested();
            }
            var gatherPrefix = WorkloadsCollectionUtility.GetLogMessagePrefix(nameof(Gather), "WorkloadsSqlServerAsset");

            // The type is lower-cased and trimmed, so " Config " and "CONFIG" both pick the config
            // branch; only "config" and "performance" are accepted.
            switch (collectionType.ToLower().Trim())
            {
                case "config":
                    _logger.Debug($"{gatherPrefix} - Collecting SQL config");
                    return await _workloadsOpCollectionOrchestrator.RunConfigCollection(assetAdaptor: this, options: validatedOptions, cancellationToken: cancellationToken);
                case "performance":
                    _logger.Debug($"{gatherPrefix} - Collecting SQL performance");
                    return await _workloadsOpCollectionOrchestrator.RunPerformanceCollection(assetAdaptor: this, options: validatedOptions, cancellationToken: cancellationToken);
                default:
                    _logger.Error($"{gatherPrefix} - Cannot gather collection type {collectionType}");
                    throw new InvalidOperationException($"Cannot gather collection type of {collectionType}");
            }
        }

        private static SqlSyvoVelGatherOptions ValidateGatherInputParameters(string collectionType, JObject gatheringOptions,IProgress<double> progress)
        {
            Enforce.NotNullOrWhitespace(collectionType, "collectionType");
            Enforce.NotNull(progress, "progress");
            Enforce.NotNull(gatheringOptions, "gatheringOptions");

            // Deserializes the options with Json.NET. A null result or missing
            // WmiConnectionOptions throws ArgumentNullException.
            var validatedOptions = gatheringOptions.ToObject<SqlSyvoVelGatherOptions>();
            if (validatedOptions?.WmiConnectionOptions == null)
            {
                throw new ArgumentNullException(paramName: nameof(validatedOptions.WmiConnectionOptions));
            }

            return validatedOptions;
        }

        public static System.Threading.Tasks.Task<IAssetAdaptor> Make(IAssetType assetType, JObject config, IProgress<double> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(progress, "progress");
            Enforce.NotNull(assetType, "assetType");
            Enforce.NotNull(assetType.Session, "Session");
            Enforce.NotNull(assetType.Session.Log, "Log");
            Enforce.NotNull(config, "config");

            // The same configuration object provides the WMI connection settings here and is also
            // handed to the base adaptor.
            var wmiConnection = config.ToObject<WmiConnectionOptions>();
            var logger = assetType.Session.Log;

            // Runs a WMI namespace query while the adaptor is being built, so connection problems
            // show up in Make rather than in Gather.
            var existingSqlNameSpace = GetExistingSqlNameSpace(config: wmiConnection);

            // This one CimV2 searcher is shared by the performance handler and by the collection
            // handler's machine reader.
            var wmiCimV2Helper = new WMISearcher(scope: "root\\CimV2", config: wmiConnection);
            var wmiSqlHelper = new WMISearcher(scope: existingSqlNameSpace, config: wmiConnection);
            
            var performanceDataWmi = new PerformanceDataWmiHandler(searcher: wmiCimV2Helper, logger: logger);

            var wmiCollectionHandler = new WmiCollectionHandler(machineReader: wmiCimV2Helper, sqlReader: wmiSqlHelper, performanceDataHandlerWmi: performanceDataWmi);
            var wmiConfigurationCollection = new SqlSyvoVelConfigCollection(logger, wmiCollectionHandler);
            var wmiPerformanceCollection = new SqlSyvoVelPerformanceCollection(logger, wmiCollectionHandler);
            var wmiMetadataCollection = new MetadataCollection();
            var workloadSqlServerOpCollectionOrchestrator = new WorkloadsSyvoVelCollectionOrchestrator(logger, wmiConfigurationCollection, wmiMetadataCollection, wmiPerformanceCollection);


            // Everything is built synchronously, so the finished adaptor is wrapped in an already
            // completed task.
            return System.Threading.Tasks.Task.FromResult<IAssetAdaptor>(new WorkloadsSqlServerSyvoVelAssetAdaptor(assetType, config, workloadSqlServerOpCollectionOrchestrator, logger));
        }

        /// <summary>
        /// Lists the child namespaces under the SQL Server root and joins the first one whose name
        /// starts with "ComputerManagement" onto that root.
        /// </summary>
        private static string GetExistingSqlNameSpace(WmiConnectionOptions config)
        {
            const string sqlNamespace = "ComputerManagement";
            const string rootNamespaceFmt = "root\\Microsoft\\sqlserver";
            var searcher = new WMISearcher(scope: rootNamespaceFmt, config: config);
            var allNamespaces = searcher.GetNamespaces();
            // For example, a child "ComputerManagement15" gives
            // "root\Microsoft\sqlserver\ComputerManagement15". When no child matches, the null
            // inserts as empty text and the result ends in a backslash.
            return $"{rootNamespaceFmt}\\{allNamespaces.FirstOrDefault(ns => ns.StartsWith(sqlNamespace))}";
        }
    }
}
