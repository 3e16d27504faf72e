/*
 * Exposes SQL Server workload collection as an asset adaptor that reads its data over WMI. Make
 * builds the object graph from a JSON config: it looks up the SQL Server WMI namespace, creates
 * searchers for that namespace and for root\\CimV2, wires them through the handlers and collection
 * classes into an orchestrator, and returns the adaptor. Gather validates its input, turns the
 * options into SqlSyvoVelGatherOptions, and routes the "config" or "performance" collection type
 * to the matching orchestrator call.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Collector.Common.Interfaces;
using Collector.Next;
using Collector.Next.AssetType;
using Collector.Next.Common;
using Collector.Next.Interfaces;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.SyvoVel.Interfaces;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Performance;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper;
using Newtonsoft.Json.Linq;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.SyvoVel
{
    [AdaptorConfig("SQL_SERVER_01", "SQLServerWorkloadV2", "SQL Server Workloads Collector Version 2", default(AdaptorFlag), null, null)]
    public class WorkloadsSqlServerSyvoVelAssetAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Every Gather call goes to this orchestrator, whether Make built it or it was passed to
        /// the constructor.
        /// </summary>
        private readonly IWorkloadsSyvoVelCollectionOrchestrator _workloadsOpCollectionOrchestrator;

        private readonly ITrace _logger;

        /// <summary>
        /// Rejects any null dependency up front, so Gather can use the logger and orchestrator
        /// without further checks.
        /// </summary>
        public WorkloadsSqlServerSyvoVelAssetAdaptor(IAssetType assetType, JObject configuration, IWorkloadsSyvoVelCollectionOrchestrator workloadsOpCollectionOrchestrator, ITrace logger) : base(assetType, configuration)
        {
            Enforce.NotNull(assetType, nameof(assetType));
            Enforce.NotNull(configuration, nameof(configuration));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(workloadsOpCollectionOrchestrator, nameof(workloadsOpCollectionOrchestrator));

            this._logger = logger;
            this._workloadsOpCollectionOrchestrator = workloadsOpCollectionOrchestrator;
        }

        public override async Task<BlockingCollection<IManifestEntry>> Gather(string collectionType, JObject gatheringOptions, IProgress<double> progress, CancellationToken cancellationToken)
        {
            // Validation runs before the cancellation check, so bad arguments throw even when
            // cancellation has already been requested.
            var gatherOptions = ValidateGatherInputParameters(collectionType, gatheringOptions, progress);

            if (cancellationToken.IsCancellationRequested)
            {
                cancellationToken.ThrowIfCancellationRequested();
            }

            var logMessagePrefix = WorkloadsCollectionUtility.GetLogMessagePrefix("Gather", "WorkloadsSqlServerAsset");
            // Matching ignores case and surrounding spaces, so " Config " selects the config run;
            // collectionType cannot be blank here because validation passed.
            switch (collectionType.ToLower().Trim())
            {
                case "config":
                    this._logger.Debug(logMessagePrefix + " - Collecting SQL config");
                    return await this._workloadsOpCollectionOrchestrator.RunConfigCollection(this, gatherOptions, cancellationToken);
                case "performance":
                    this._logger.Debug(logMessagePrefix + " - Collecting SQL performance");
                    return await this._workloadsOpCollectionOrchestrator.RunPerformanceCollection(this, gatherOptions, cancellationToken);
                // Any other type is logged and rejected with an exception rather than returning an
                // empty collection.
                default:
                    this._logger.Error(logMessagePrefix + " - Cannot gather collection type " + collectionType);
                    throw new InvalidOperationException("Cannot gather collection type of " + collectionType);
            }
        }

        /// <summary>
        /// Checks the raw arguments, then deserialises the options with Json.NET and requires the
        /// WMI connection section to be present.
        /// </summary>
        private static SqlSyvoVelGatherOptions ValidateGatherInputParameters(string collectionType, JObject gatheringOptions, IProgress<double> progress)
        {
            Enforce.NotNullOrWhitespace(collectionType, nameof(collectionType));
            Enforce.NotNull(progress, nameof(progress));
            Enforce.NotNull(gatheringOptions, nameof(gatheringOptions));

            var objectGatheringOptions = gatheringOptions.ToObject<SqlSyvoVelGatherOptions>();
            // The null-conditional covers both a null options object and a missing
            // WmiConnectionOptions, and both end in ArgumentNullException.
            if (objectGatheringOptions?.WmiConnectionOptions == null)
            {
                throw new ArgumentNullException(nameof(SqlSyvoVelGatherOptions.WmiConnectionOptions));
            }

            return objectGatheringOptions;
        }

        /// <summary>
        /// The config JObject is used twice: it is deserialised to WmiConnectionOptions for the
        /// searchers, and it is passed unchanged to the adaptor's base.
        /// </summary>
        public static Task<IAssetAdaptor> Make(IAssetType assetType, JObject config, IProgress<double> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(progress, nameof(progress));
            Enforce.NotNull(assetType, nameof(assetType));
            // The session log must exist because it is handed to the performance handler, both
            // collections, the orchestrator and the adaptor below.
            Enforce.NotNull(assetType.Session, nameof(assetType.Session));
            Enforce.NotNull(assetType.Session.Log, nameof(assetType.Session.Log));
            Enforce.NotNull(config, nameof(config));

            var wmiConfig = config.ToObject<WmiConnectionOptions>();
            var log = assetType.Session.Log;

            // Resolved first because the second searcher is bound to the namespace path this
            // lookup returns.
            var sqlNamespaceAddition = GetExistingSqlNameSpace(wmiConfig);
            // This root\\CimV2 searcher is shared by the performance handler and the collection
            // handler; sqlWmiSearcher targets the SQL Server namespace.
            var wmiSearcher = new WMISearcher("root\\CimV2", wmiConfig);
            var sqlWmiSearcher = new WMISearcher(sqlNamespaceAddition, wmiConfig);

            // Objects are built in dependency order: the performance handler, then the collection
            // handler, then the config and performance collections that share it, then the
            // orchestrator.
            var performanceDataWmiHandler = new PerformanceDataWmiHandler(wmiSearcher, log);
            var wmiCollectionHandler = new WmiCollectionHandler(wmiSearcher, sqlWmiSearcher, performanceDataWmiHandler);
            var sqlConfigCollection = new SqlSyvoVelConfigCollection(log, wmiCollectionHandler);
            var sqlPerformanceCollection = new SqlSyvoVelPerformanceCollection(log, wmiCollectionHandler);

            var metadataCollection = new MetadataCollection();
            var workloadsCollectionOrchestrator = new WorkloadsSyvoVelCollectionOrchestrator(log, sqlConfigCollection, metadataCollection, sqlPerformanceCollection);

            // Returns an already completed task, because all the construction above runs
            // synchronously on the caller's thread.
            return Task.FromResult((IAssetAdaptor)new WorkloadsSqlServerSyvoVelAssetAdaptor(assetType, config, workloadsCollectionOrchestrator,log));
        }

        /// <summary>
        /// Lists the child namespaces under root\\Microsoft\\sqlserver and takes whichever one
        /// whose name starts with ComputerManagement GetNamespaces returns first, joined back onto
        /// the parent path. A child named ComputerManagement15, for example, gives
        /// root\\Microsoft\\sqlserver\\ComputerManagement15. When no child matches, FirstOrDefault
        /// yields null and the result ends in a bare backslash.
        /// </summary>
        private static string GetExistingSqlNameSpace(WmiConnectionOptions config)
        {
            var sqlNamespace = "ComputerManagement";
            var nameSpacePath = "root\\Microsoft\\sqlserver";

            var wmiSearcher = new WMISearcher(nameSpacePath, config);

            return $"{nameSpacePath}\\{wmiSearcher.GetNamespaces().FirstOrDefault(r => r.StartsWith(sqlNamespace))}";
        }
    }
}
