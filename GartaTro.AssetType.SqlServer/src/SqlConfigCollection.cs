/*
 * Runs three configuration queries in a fixed order (server summary, database inventory, database
 * file paths), each through the shared query executor. Each result is serialized to indented JSON,
 * and the three strings are returned keyed by name. Progress climbs from 30 to 100 between stages.
 * Cancellation is checked before each query but not passed into it, so a cancel only takes effect
 * between queries, never during one.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.SqlServer.Interfaces;
using GartaTro.AssetType.SqlServer.Models;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json;

namespace GartaTro.AssetType.SqlServer
{
    public class SqlConfigCollection : ISqlConfigCollection
    {
        private readonly ISqlInventoryReader _sqlInventoryReader;
        private readonly ISqlSummaryReader _sqlSummaryReader;
        private readonly IFilePathsReader _sqlFilePathsReader;
        /// <summary>
        /// The executor owns the connections: each reader handed to QueryAsync gets a fresh
        /// connection, opens it and reads one result set.
        /// </summary>
        private readonly IWorkloadsSqlQueryExecutor _queryExecutor;
        private readonly ITrace _logger;

        public SqlConfigCollection(ITrace logger,
            ISqlInventoryReader sqlInventoryReader,
            ISqlSummaryReader sqlSummaryReader,
            IWorkloadsSqlQueryExecutor queryExecutor,
            IFilePathsReader filePathsReader)
        {
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(sqlSummaryReader, nameof(sqlSummaryReader));
            Enforce.NotNull(queryExecutor, nameof(queryExecutor));
            Enforce.NotNull(sqlInventoryReader, nameof(sqlInventoryReader));
            Enforce.NotNull(filePathsReader, nameof(filePathsReader));
            _sqlInventoryReader = sqlInventoryReader;
            _sqlSummaryReader = sqlSummaryReader;
            _logger = logger;
            _queryExecutor = queryExecutor;
            _sqlFilePathsReader = filePathsReader;
        }

        public async Task<Dictionary<string, string>> ReadSqlConfigDataAsync(IProgress<double> progress, CancellationToken cancellationToken)
        {
            progress.Report(30);

            var configCollection = new Dictionary<string, string>();

            // Throws OperationCanceledException if a cancel was requested. The queries themselves
            // take no token, so these checks are the only points where a cancel is seen.
            cancellationToken.ThrowIfCancellationRequested();
            var summaryResults = await _queryExecutor.QueryAsync(_sqlSummaryReader);
            var summaryJson = JsonConvert.SerializeObject(summaryResults, Formatting.Indented);

            progress.Report(60);

            cancellationToken.ThrowIfCancellationRequested();
            var inventoryResults = await _queryExecutor.QueryAsync(_sqlInventoryReader);
            var inventoryJson = JsonConvert.SerializeObject(inventoryResults, Formatting.Indented);

            progress.Report(75);

            cancellationToken.ThrowIfCancellationRequested();
            var filePathResults = await _queryExecutor.QueryAsync(_sqlFilePathsReader);
            var filePathJson = JsonConvert.SerializeObject(filePathResults, Formatting.Indented);

            progress.Report(90);

            cancellationToken.ThrowIfCancellationRequested();
            // This last check stops a cancel that arrived during the file path query from
            // producing a result, even though all three queries have finished.
            _logger.Debug(WorkloadsCollectionUtility.GetLogMessagePrefix(nameof(ReadSqlConfigDataAsync), nameof(SqlConfigCollection)) + " - Creating config files");

            // WorkloadsCollectionOrchestrator turns each key into a file name, for example
            // summary.json.gz. Dictionary.Add throws ArgumentException on a repeated key, so each
            // key here must stay unique.
            configCollection.Add("summary", summaryJson);
            configCollection.Add("inventory", inventoryJson);
            configCollection.Add("filepaths", filePathJson);

            progress.Report(100);

            return configCollection;
        }
    }
}
