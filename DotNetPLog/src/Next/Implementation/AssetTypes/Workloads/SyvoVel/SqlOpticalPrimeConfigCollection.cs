/*
 * Gathers a SQL instance's configuration by reading summary and inventory data through the
 * injected WMI collection handler and returning both in one dictionary keyed "summary" and
 * "inventory". Cancellation is checked once, before the reads. The two reads run in sequence, and
 * any exception from them propagates to the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Collector.Common.Interfaces;
using Collector.Next;
using Newtonsoft.Json;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.SyvoVel.Interfaces;


namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.SyvoVel
{
    public class SqlOpticalPrimeConfigCollection : ISqlOpticalPrimeConfigCollection
    {
        private readonly IWmiCollectionHandler _wmiCollectionHandler;
        private readonly ITrace _logger;

        public SqlOpticalPrimeConfigCollection(ITrace logger, IWmiCollectionHandler wmiCollectionHandler)
        {
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(wmiCollectionHandler, nameof(wmiCollectionHandler));

            _wmiCollectionHandler = wmiCollectionHandler;
            _logger = logger;
        }

        public async Task<Dictionary<string, object>> ReadSqlConfigDataAsync(string instanceName, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                cancellationToken.ThrowIfCancellationRequested();
            }

            // The two keys are fixed and added to a new dictionary, so Add cannot hit a duplicate;
            // the values are stored as returned, including null.
            var configCollection = new Dictionary<string, object>();
            var summaryJson = await _wmiCollectionHandler.ReadSqlSummaryData(instanceName);
            var inventoryJson = await _wmiCollectionHandler.ReadSqlInventoryData(instanceName);

            configCollection.Add("summary", summaryJson);
            configCollection.Add("inventory", inventoryJson);

            // This debug line is written only after both reads have returned.
            _logger.Debug(WorkloadsCollectionUtility.GetLogMessagePrefix(nameof(ReadSqlConfigDataAsync), "SqlConfigCollection") + " - Creating config files");

            return configCollection;
        }
    }
}
