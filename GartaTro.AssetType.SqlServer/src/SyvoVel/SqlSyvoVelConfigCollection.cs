/*
 * Gathers configuration data for one SQL Server instance as a dictionary with a "summary" and an
 * "inventory" entry, each holding what the injected WMI collection handler returns. Cancellation
 * is checked only once, before either read starts.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.SqlServer.SyvoVel.Interfaces;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.AssetType.SqlServer.SyvoVel
{
    public class SqlSyvoVelConfigCollection : ISqlSyvoVelConfigCollection
    {
        private readonly IWmiCollectionHandler _wmiCollectionHandler;
        private readonly ITrace _logger;

        public SqlSyvoVelConfigCollection(ITrace logger, IWmiCollectionHandler wmiCollectionHandler)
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

            var configCollection = new Dictionary<string, object>();

            // The two reads run one after the other; an exception from either propagates and no
            // dictionary is returned.
            var summaryJson = await _wmiCollectionHandler.ReadSqlSummaryData(instanceName);
            var inventoryJson = await _wmiCollectionHandler.ReadSqlInventoryData(instanceName);
            // Add would throw on a duplicate key, but the dictionary is new and the two keys
            // differ.
            configCollection.Add("summary", summaryJson);
            configCollection.Add("inventory", inventoryJson);

            // This is logged only after both reads have succeeded.
            _logger.Debug((WorkloadsCollectionUtility.GetLogMessagePrefix(nameof(ReadSqlConfigDataAsync),
                                                                         "SqlConfigCollection") +
                           $" - Creating config files"));
            return configCollection;
        }
    }
}
