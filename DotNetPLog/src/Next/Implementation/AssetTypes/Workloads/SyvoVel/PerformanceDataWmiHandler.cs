/*
 * Builds one SQL Server performance snapshot for a named instance from WMI raw performance counter
 * classes. HandlePerformanceDataWmi composes a per-database query and six per-class queries, runs
 * them through the injected searcher and hands the results to GetPerformanceModel. Every query is
 * wrapped, so a failure is logged at Info level and leaves that part null. The model then carries
 * null for each field whose source failed, so one unavailable class does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Collector.Common.Interfaces;
using Collector.Next;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.SyvoVel.Interfaces;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Models;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Models.Performance;
using GeneralStatistics = DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Models.Performance.GeneralStatistics;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.SyvoVel
{
    public class PerformanceDataWmiHandler : IPerformanceDataWmiHandler
    {
        private readonly IWMISearcher _cimV2Helper;
        private readonly ITrace _logger;

        public PerformanceDataWmiHandler(IWMISearcher searcher, ITrace logger)
        {
            Enforce.NotNull(searcher, nameof(searcher));
            Enforce.NotNull(logger, nameof(logger));

            _cimV2Helper = searcher;
            _logger = logger;
        }

        #region Implementation of IPerformanceDataWmiHandler

        public async Task<SqlServerWmiPerformanceModel> HandlePerformanceDataWmi(string instanceName)
        {
            var queryInstanceNameForDatabase = WmiQueryHelper.GetQueryForDatabasesClass(instanceName, false);
            var genStatisticsQuery = GetRawQueryForClass(instanceName, "GeneralStatistics");
            // Only the _Total row is selected so the first-or-default read returns the aggregate
            // across all lock types.
            var locksQuery = GetRawQueryForClass(instanceName, $"{"Locks"} where name='_Total'");
            var bufferManagerQuery = GetRawQueryForClass(instanceName, "BufferManager");
            var statisticsQuery = GetRawQueryForClass(instanceName, "SQLStatistics");
            var accessMethodsQuery = GetRawQueryForClass(instanceName, "AccessMethods");
            var memoryManagerQuery = GetRawQueryForClass(instanceName, "MemoryManager");

            // The queries run sequentially, each awaited before the next starts, so the total time
            // is the sum of all seven.
            var databases = await GetDatabasesAsync(queryInstanceNameForDatabase);
            var genStats = await ExceptionHandlerWrapper<GeneralStatistics>(genStatisticsQuery);
            var locks = await ExceptionHandlerWrapper<Locks>(locksQuery);
            var bufferManager = await ExceptionHandlerWrapper<BufferManager>(bufferManagerQuery);
            var sqlStatistics = await ExceptionHandlerWrapper<SqlStatistics>(statisticsQuery);
            var accessMethods = await ExceptionHandlerWrapper<AccessMethods>(accessMethodsQuery);
            var memoryManager = await ExceptionHandlerWrapper<MemoryManager>(memoryManagerQuery);

            return GetPerformanceModel(databases, genStats, locks, bufferManager, sqlStatistics, accessMethods,
                memoryManager);
        }

        /// <summary>
        /// Returns null both when the query throws and when the result is not a
        /// List&lt;DatabasesPerformance&gt;, since the as cast yields null for any other collection
        /// type. GetPerformanceModel treats null as no database data.
        /// </summary>
        private async Task<List<DatabasesPerformance>> GetDatabasesAsync(string query)
        {
            List<DatabasesPerformance> databases = null;
            try
            {
                var result = await _cimV2Helper.QueryAsync<DatabasesPerformance>(query);
                databases = result as List<DatabasesPerformance>;
            }
            catch (Exception e)
            {
                _logger.Info("Unable to get databases with exception message:" + e.Message);
            }

            return databases;
        }

        /// <summary>
        /// The result is held as object so it can stay null after a caught exception and still be
        /// cast to T. For a reference T that yields null, which the ?. accesses in
        /// GetPerformanceModel turn into null fields. typeof(T) in the log message names the class
        /// that failed.
        /// </summary>
        private async Task<T> ExceptionHandlerWrapper<T>(string query)
        {
            object result = null;

            try
            {
                result = await _cimV2Helper.QueryFirstOrDefaultAsync<T>(query);
            }
            catch (Exception e)
            {
                _logger.Info($"Unable to get data of class type: {typeof(T)} with message:{e.Message}");
            }

            return (T)result;
        }

        #endregion

        /// <summary>
        /// For className "Locks where name='_Total'", the result is "select * from
        /// Win32_PerfRawData_" followed by whatever GetInstanceName returns for the instance and
        /// then "Locks where name='_Total'", so a filter is carried in through the class name.
        /// </summary>
        private string GetRawQueryForClass(string instance, string className)
        {
            return $"select * from Win32_PerfRawData_{WmiQueryHelper.GetInstanceName(instance)}{className}";
        }


        private List<DatabasePerformanceModel> GetDatabasesSample(List<DatabasesPerformance> databasesPerformance)
        {
            return databasesPerformance.Select(MapDatabasePerformanceToModel).ToList();
        }

        /// <summary>
        /// The counters arrive as strings and are parsed with ulong.Parse outside any try block. A
        /// null or non-numeric value therefore throws out of HandlePerformanceDataWmi instead of
        /// being logged.
        /// </summary>
        private DatabasePerformanceModel MapDatabasePerformanceToModel(DatabasesPerformance performance)
        {
            return new DatabasePerformanceModel()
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
            Locks locks, BufferManager bufferManager, SqlStatistics sqlStatistics,
            AccessMethods accessMethods,
            MemoryManager memoryManager)
        {
            // Raw classes hold counter values as sampled rather than as per-second rates, so the
            // fields named per second carry the raw figures. BufferCacheHitRatio and its Base are
            // both kept so a consumer can divide them; for example, 950 over 1000 gives 95%.
            // Timestamp is taken here, after all queries finish.
            return new SqlServerWmiPerformanceModel
            {
                Timestamp = DateTimeOffset.UtcNow,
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
                MemoryGrantsPending = memoryManager?.MemoryGrantsPending
            };
        }
    }
}
