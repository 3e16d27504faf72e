/*
 * Checks that the configured SQL Server can be reached and that the login can read the system
 * views the collectors use. It reuses the base executor's connection-string building and opens one
 * connection. It then runs a chain of one-row validation queries on that connection, reporting 20,
 * 40, 60, 80 and finally 100 as each stage passes. A failing step surfaces as an exception that is
 * logged and rethrown, so success is signalled only by the task completing.
 */
using System;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using Collector.Common.Interfaces;
using Collector.Next;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Interfaces;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads
{
	public class SqlConnectionTester : WorkloadsSqlQueryExecutor
	{
		/// <summary>
		/// Each probe touches one source the readers rely on: sys.master_files and sys.databases
		/// for file paths and inventory, SERVERPROPERTY for the summary, and the
		/// performance-counter view for sizes.
		/// </summary>
		private const string MasterFilesValidationQuery = "SELECT TOP 1 * FROM sys.master_files";
		private const string DatabasesValidationQuery = "SELECT TOP 1 * FROM sys.databases";
		private const string ServerPropertyValidationQuery = "SELECT SERVERPROPERTY('ProductVersion')";
		private const string PerformanceCountersValidationQuery = "SELECT TOP 1 * FROM sys.dm_os_performance_counters";
		private readonly string _connectionString;
        private readonly ITrace _logger;
        public SqlConnectionTester(ITrace logger, SqlServerConnectionOptions config) : base(logger, config)
		{
			logger.NotNull(nameof(logger));
			config.NotNull(nameof(config));

			// This works because the base constructor has already stored the config and logger
			// that GetConnectionString reads.
			_connectionString = GetConnectionString();
            _logger = logger;
		}
		public async Task TestConnection(IProgress<double> progress, CancellationToken cancellationToken)
		{
			progress.NotNull(nameof(progress));
            var logMessagePrefix = WorkloadsCollectionUtility.GetLogMessagePrefix(nameof(TestConnection), nameof(SqlConnectionTester));

            progress.Report(20);

			try
			{
                using (var conn = new SqlConnection(_connectionString))
                {
                    // A cancelled token ends the open or a query with an exception, which the
                    // general catch below logs as an error and rethrows.
                    await conn.OpenAsync(cancellationToken).ConfigureAwait(false);
                    progress.Report(40);

                    await TestSysDatabases(conn, cancellationToken);
                    progress.Report(60);

                    await TestServerProperty(conn, cancellationToken);
                    progress.Report(80);

                    await TestPerformanceCounters(conn, cancellationToken);

                    conn.Close();
                }

            }
            catch (SqlException ex)
            {
                // SQL errors, such as a failed login or a missing permission, are logged at Info
                // with only their error number and then rethrown to the caller.
                var msg = $"{logMessagePrefix} - SQL Exception - Error {ex.Number}";
                _logger.Info(msg);
                throw;
            }
            catch (Exception ex)
            {
                _logger.Error(logMessagePrefix + $" - Unhandled Exception", ex);
                throw;
            }

			// Reached only when every probe succeeded.
			progress.Report(100);
		}

        private async Task TestSysDatabases(SqlConnection conn, CancellationToken cancellationToken)
        {
            await ExecuteSqlQuery(conn, DatabasesValidationQuery, cancellationToken);
            await ExecuteSqlQuery(conn, MasterFilesValidationQuery, cancellationToken);
        }

        private async Task TestServerProperty(SqlConnection conn, CancellationToken cancellationToken)
        {
            await ExecuteSqlQuery(conn, ServerPropertyValidationQuery, cancellationToken);
        }

        private async Task TestPerformanceCounters(SqlConnection conn, CancellationToken cancellationToken)
        {
            await ExecuteSqlQuery(conn, PerformanceCountersValidationQuery, cancellationToken);
        }

        private async Task ExecuteSqlQuery(SqlConnection conn, string query, CancellationToken cancellationToken)
        {
            using (var command = new SqlCommand(query, conn))
            {
                await ExecuteAndCloseReader(command, cancellationToken);
            }
        }

        private async Task ExecuteAndCloseReader(SqlCommand command, CancellationToken cancellationToken)
        {
            // The rows are never read; executing the reader is enough to make the server check the
            // query and the login's access.
            var reader = await command.ExecuteReaderAsync(cancellationToken);
            reader.Close();
        }
    }
}
