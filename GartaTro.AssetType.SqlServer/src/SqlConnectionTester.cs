/*
 * Checks that a SQL Server instance accepts the configured credentials and that the login can read
 * each system view the collectors rely on. It opens one connection and runs four probe queries
 * over it in sequence, reporting progress at 20, 40, 60, 80 and 100. Any failure is logged and
 * rethrown. Each probe only executes and closes a reader, so success proves reachability and
 * permission, not that data came back.
 */
using System;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.SqlServer.Interfaces;
using GartaTro.AssetType.SqlServer.Models;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json;

namespace GartaTro.AssetType.SqlServer
{
    public class SqlConnectionTester : WorkloadsSqlQueryExecutor
    {
        private readonly string _connectionString;
        private readonly ITrace _logger;

        /// <summary>
        /// TOP 1 keeps each probe cheap; these queries only prove that the login can select from
        /// these views and functions.
        /// </summary>
        private const string MasterFilesValidationQuery = "SELECT TOP 1 * FROM sys.master_files";
        private const string DatabasesValidationQuery = "SELECT TOP 1 * FROM sys.databases";
        private const string ServerPropertyValidationQuery = "SELECT SERVERPROPERTY('ProductVersion')";
        private const string PerformanceCountersValidationQuery = "SELECT TOP 1 * FROM sys.dm_os_performance_counters";


        public SqlConnectionTester(ITrace logger, SqlServerConnectionOptions config) :
            base(logger, config)
        {
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(config, nameof(config));
            // Built from the same options the base executor received. The tester opens its own
            // connection with it instead of going through QueryAsync.
            _connectionString = GetConnectionString();
            _logger = logger;
        }

        public async Task TestConnection(IProgress<double> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(progress, nameof(progress));

            var logMessagePrefix = WorkloadsCollectionUtility.GetLogMessagePrefix(nameof(TestConnection), nameof(SqlConnectionTester));

            progress.Report(20);

            try
            {
                using (var conn = new SqlConnection(_connectionString))
                {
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
            catch (SqlException sqlEx)
            {
                // SQL errors are logged at Info with only the error number, then rethrown
                // unchanged, so the caller still sees the original SqlException.
                _logger.Info($"{logMessagePrefix} - SQL Exception - Error {sqlEx.Number}");
                throw;
            }
            catch (Exception ex)
            {
                _logger.Error(logMessagePrefix + " - Unhandled Exception", ex);
                throw;
            }

            // Reached only when every probe succeeded; any exception skips this final report of
            // 100.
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
            using (SqlCommand command = new SqlCommand(query, conn))
            {
                await ExecuteAndCloseReader(command, cancellationToken);
            }
        }

        private async Task ExecuteAndCloseReader(SqlCommand command, CancellationToken cancellationToken)
        {
            // The reader is closed right away without reading any rows, because executing it is
            // enough to surface permission or missing-object errors. It must be closed before the
            // next command runs on the same connection, since by default a connection allows only
            // one open reader.
            var reader = await command.ExecuteReaderAsync(cancellationToken);
            reader.Close();
        }
    }
}
