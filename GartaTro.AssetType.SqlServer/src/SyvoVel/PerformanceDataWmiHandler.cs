/*
 * Collects one snapshot of SQL Server performance counters for a named instance through WMI.
 * HandlePerformanceDataWmi builds a per-database query plus raw-counter queries for six counter
 * groups. It runs them one after another through the injected IWMISearcher and folds the results
 * into a SqlServerWmiPerformanceModel. Each query is isolated: a failure is logged at Info level
 * and that group becomes null, and the model is still returned with the remaining values. Raw
 * counter values pass through unchanged, while the per-database string fields are parsed to
 * numbers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GartaTro.AssetType.SqlServer.Models;
using GartaTro.AssetType.SqlServer.SyvoVel.Interfaces;
using GartaTro.AssetType.SqlServer.WmiHelper;
using GartaTro.AssetType.SqlServer.WmiHelper.Models;
using GartaTro.AssetType.SqlServer.WmiHelper.Models.Performance;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.AssetType.SqlServer.SyvoVel
{
    public class PerformanceDataWmiHandler : IPerformanceDataWmiHandler
    {
        private readonly IWMISearcher _cimV2Helper;
        private readonly ITrace _logger;

        public PerformanceDataWmiHandler(IWMISearcher searcher, ITrace logger)
        {
            Enforce.NotNull(searcher, "");
            Enforce.NotNull(logger, "");
            _cimV2Helper = searcher;
            _logger = logger;
        }

        public async Task<SqlServerWmiPerformanceModel> HandlePerformanceDataWmi(string instanceName)
        {
            var databasesQuery = WmiQueryHelper.GetQueryForDatabasesClass(instanceName, false);
            // GetRawQueryForClass appends the counter group straight after the instance-specific
            // class name part, so each of these targets one Win32_PerfRawData class for this
            // instance.
            var genStatisticsQuery = GetRawQueryForClass(instanceName, "GeneralStatistics");
            // Only the '_Total' row is selected, so QueryFirstOrDefaultAsync returns the aggregate
            // across all resource types.
            var locksQuery = GetRawQueryForClass(instanceName, "Locks where name='_Total'");
            var bufferManagerQuery = GetRawQueryForClass(instanceName, "BufferManager");
            var statisticsQuery = GetRawQueryForClass(instanceName, "SQLStatistics");
            var accessMethodsQuery = GetRawQueryForClass(instanceName, "AccessMethods");
            var memoryManagerQuery = GetRawQueryForClass(instanceName, "MemoryManager");

            // The queries are awaited one at a time, so the snapshot's total time is the sum of
            // all seven WMI calls.
            var databases = await GetDatabasesAsync(databasesQuery);
            var genStats = await ExceptionHandlerWrapper<GeneralStatistics>(genStatisticsQuery);
            var locks = await ExceptionHandlerWrapper<Locks>(locksQuery);
            var bufferManager = await ExceptionHandlerWrapper<BufferManager>(bufferManagerQuery);
            var sqlStatistics = await ExceptionHandlerWrapper<SqlStatistics>(statisticsQuery);
            var accessMethods = await ExceptionHandlerWrapper<AccessMethods>(accessMethodsQuery);
            var memoryManager = await ExceptionHandlerWrapper<MemoryManager>(memoryManagerQuery);

            return GetPerformanceModel(databases,
                                       genStats,
                                       locks,
                                       bufferManager,
                                       sqlStatistics,
                                       accessMethods,
                                       memoryManager);
        }

        private async Task<List<DatabasesPerformance>> GetDatabasesAsync(string query)
        {
            // Null, not an empty list, marks a failed query; the as cast also yields null when the
            // returned sequence isn't a List<DatabasesPerformance>, and that is then treated the
            // same way.
            List<DatabasesPerformance> databases = null;
            try
            {
                var databasesTask = await _cimV2Helper.QueryAsync<DatabasesPerformance>(query);
                databases = databasesTask as List<DatabasesPerformance>;
            }
            catch (System.Exception e)
            {
                _logger.Info($"Unable to get databases with exception message:{e.Message}");
            }

            return databases;
        }

        /// <summary>
        /// Returns the first row of the query, or null when the query throws; GetPerformanceModel
        /// relies on that null through its ?. operators.
        /// </summary>
        private async Task<T> ExceptionHandlerWrapper<T>(string query)
        {
            object result = null;

            try
            {
                var res = await _cimV2Helper.QueryFirstOrDefaultAsync<T>(query);

                result = res;
            }
            catch (System.Exception e)
            {
                // The exception is logged and swallowed rather than rethrown, so one unavailable
                // counter class doesn't stop the rest of the snapshot.
                _logger.Info($"Unable to get data of class type: {typeof(T)} with message:{e.Message}");
            }

            return (T)result;
        }

        private string GetRawQueryForClass(string instance, string className)
        {
            // className is appended verbatim, which is how the Locks call attaches its where
            // clause to the class name.
            return "select * from Win32_PerfRawData_" + WmiQueryHelper.GetInstanceName(instance) + className;
        }

        private List<DatabasePerformanceModel> GetDatabasesSample(List<DatabasesPerformance> databasesPerformance)
        {
            return databasesPerformance.Select(MapDatabasePerformanceToModel).ToList();
        }

        /// <summary>
        /// ulong.Parse throws on a null or non-numeric field; this runs in GetPerformanceModel,
        /// outside the try blocks, so such an error reaches the caller of HandlePerformanceDataWmi.
        /// </summary>
        private DatabasePerformanceModel MapDatabasePerformanceToModel(DatabasesPerformance performance)
        {
            return new DatabasePerformanceModel
            {
                DatabaseName = performance.DatabaseName,
                TransactionsPerSecond = ulong.Parse(performance.TransactionsPersec),
                DataFilesSizeKb = ulong.Parse(performance.DataFilesSizeKB),
                LogFilesSizeKb = ulong.Parse(performance.LogFilesSizeKB),
                LogFilesUsedSizeKb = ulong.Parse(performance.LogFilesUsedSizeKB)
            };
        }

        private SqlServerWmiPerformanceModel GetPerformanceModel(List<DatabasesPerformance> databases,
                                                                 GeneralStatistics genStats,
                                                                 Locks locks,
                                                                 BufferManager bufferManager,
                                                                 SqlStatistics sqlStatistics,
                                                                 AccessMethods accessMethods,
                                                                 MemoryManager memoryManager)
        {
            // The timestamp is taken after every query has finished, so it marks the end of the
            // collection rather than its start.
            return new SqlServerWmiPerformanceModel
            {
                Timestamp = System.DateTimeOffset.UtcNow,
                Databases = databases == null ? null : GetDatabasesSample(databases),
                UserConnections = genStats?.UserConnections,
                LockWaitsPerSecond = locks?.LockWaitsPersec,
                LockRequestsPerSecond = locks?.LockRequestsPersec,
                LockWaitTimeMs = locks?.LockWaitTimeMs,
                NumberOfDeadlocksPerSecond = locks?.NumberofDeadlocksPersec,
                PageLifeExpectancy = bufferManager?.PageLifeExpectancy,
                BufferCacheHitRatio = bufferManager?.BufferCacheHitRatio,
                BufferCacheHitRatioBase = bufferManager?.BufferCacheHitRatioBase,
                LazyWritesPerSecond = bufferManager?.LazywritesPersec,
                BatchRequestsPerSecond = sqlStatistics?.BatchRequestsPersec,
                SqlCompilationsPerSecond = sqlStatistics?.SQLCompilationsPersec,
                ForwardedRecordsPerSecond = accessMethods?.ForwardedRecordsPersec,
                FullScansPerSecond = accessMethods?.FullScansPersec,
                PageSplitsPerSecond = accessMethods?.PageSplitsPersec,
                MemoryGrantsPending = memoryManager?.MemoryGrantsPending,
            };
        }
    }
}
