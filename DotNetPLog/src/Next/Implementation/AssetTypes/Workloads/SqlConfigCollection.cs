/*
 * Gathers SQL Server configuration as JSON text for the orchestrator. Three injected readers
 * (summary, inventory and database file paths) each run through the shared query executor, which
 * gives every reader its own connection. Each result is serialized as indented JSON and stored
 * under a fixed key. The queries run one after another in that order, with progress moving through
 * 30, 60, 75, 90 and 100 and a cancellation check before each step.
 */
using Collector.Common.Interfaces;
using Collector.Next;
using Collector.Next.Manifest;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads
{
    public class SqlConfigCollection: ISqlConfigCollection
    {
        private readonly ISqlInventoryReader _sqlInventoryReader;
        private readonly ISqlSummaryReader _sqlSummaryReader;
        private readonly IFilePathsReader _sqlFilePathsReader;
        private readonly IWorkloadsSqlQueryExecutor _queryExecutor;
        private readonly ITrace _logger;

        /// <summary>
        /// Every dependency is required: the executor decides which server is queried, and the
        /// readers decide what is asked.
        /// </summary>
        public SqlConfigCollection(ITrace logger, 
            ISqlInventoryReader sqlInventoryReader, 
            ISqlSummaryReader sqlSummaryReader, 
            IWorkloadsSqlQueryExecutor queryExecutor,
            IFilePathsReader filePathsReader
            )
        {
            logger.NotNull(nameof(logger));
            sqlSummaryReader.NotNull(nameof(sqlSummaryReader));
            queryExecutor.NotNull(nameof(queryExecutor));
            sqlInventoryReader.NotNull(nameof(sqlInventoryReader));
            filePathsReader.NotNull(nameof(filePathsReader));
            
            _sqlInventoryReader = sqlInventoryReader;
            _sqlSummaryReader = sqlSummaryReader;
            _logger = logger;
            _queryExecutor = queryExecutor;
            _sqlFilePathsReader = filePathsReader;
        }

        public async Task<Dictionary<string, string>> ReadSqlConfigDataAsync(IProgress<double> progress, CancellationToken cancellationToken)
        {
            // 30 is reported before any work starts, so a caller sees progress even if the first
            // query is slow or fails.
            progress.Report(30);

            var configCollection = new Dictionary<string, string>();

            // Cancellation is only checked between steps, and the token is not passed to the
            // queries, so a running query finishes before cancellation takes effect.
            cancellationToken.ThrowIfCancellationRequested();
            var sqlSummaryResult = await _queryExecutor.QueryAsync(_sqlSummaryReader);
            var summaryJson = JsonConvert.SerializeObject(sqlSummaryResult, Formatting.Indented);
            
            progress.Report(60);

            cancellationToken.ThrowIfCancellationRequested();
            var sqlInventoryResult = await _queryExecutor.QueryAsync(_sqlInventoryReader);
            var inventoryJson = JsonConvert.SerializeObject(sqlInventoryResult, Formatting.Indented);

            progress.Report(75);

            cancellationToken.ThrowIfCancellationRequested();
            var filePathResults = await _queryExecutor.QueryAsync(_sqlFilePathsReader);
            var filePathResultsJson = JsonConvert.SerializeObject(filePathResults, Formatting.Indented);

            progress.Report(90);

            cancellationToken.ThrowIfCancellationRequested();
            _logger.Debug(WorkloadsCollectionUtility.GetLogMessagePrefix(nameof(ReadSqlConfigDataAsync), nameof(SqlConfigCollection)) + " - Creating config files");

            // These keys become the manifest file names, so they must stay unique and must not be
            // metadata, which the orchestrator adds itself.
            configCollection.Add("summary", summaryJson);
            configCollection.Add("inventory", inventoryJson);
            configCollection.Add("filepaths", filePathResultsJson);
            
            progress.Report(100);
            return configCollection;
        }

    }
}
