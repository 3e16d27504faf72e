/*
 * Owns SQL connections for the readers. The connection string is built once from the options. Each
 * query gets a fresh unopened connection; the reader opens it and reads, and the connection is
 * then closed and disposed whatever the outcome. SQL errors are logged at Info with their number,
 * other errors at Error, and both are rethrown.
 */
using System;
using System.Threading.Tasks;
using GartaTro.AssetType.SqlServer.Interfaces;
using System.Data.SqlClient;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Helper;

namespace GartaTro.AssetType.SqlServer
{
    public class WorkloadsSqlQueryExecutor : IWorkloadsSqlQueryExecutor
    {
        private readonly ITrace _logger;
        private readonly string _connectionString;
        private readonly SqlServerConnectionOptions _config;

        public WorkloadsSqlQueryExecutor(ITrace logger, SqlServerConnectionOptions config)
        {
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(config, nameof(config));

            // In SqlClient a connect timeout of 0 means waiting indefinitely, so 0 is rejected up
            // front. Other values are left to SqlConnectionStringBuilder.
            if (config.ConnectTimeout == 0)
            {
                throw new ArgumentException("Invalid ConnectTimeout value - Cannot have a timeout of 0");
            }

            _logger = logger;
            _config = config;
            _connectionString = GetConnectionString();
        }
        /// <summary>
        /// Protected so that SqlConnectionTester can build the same string. It reads _config, so it
        /// works only after the constructor has stored the options.
        /// </summary>
        protected string GetConnectionString()
        {
            var logMessagePrefix = GetLogMessagePrefix(nameof(GetConnectionString));
            var builder = new SqlConnectionStringBuilder
            {
                IntegratedSecurity = !_config.UseSqlAuthentication,
                DataSource = _config.DataSource,
                ConnectTimeout = _config.ConnectTimeout
            };

            if (_config.UseSqlAuthentication)
            {
                _logger.Debug(logMessagePrefix + " - Asset configured for SQL Authentication");
                builder.UserID = _config.Username;
                builder.Password = _config.Password;
            }

            return builder.ConnectionString;
        }

        public async Task<T> QueryAsync<T>(IWorkloadsSqlReader<T> workloadsReader)
        {
            var logMessagePrefix = WorkloadsCollectionUtility.GetLogMessagePrefix($"QueryAsync<{typeof(T).Name}>", nameof(WorkloadsSqlQueryExecutor));

            using (var conn = GetConnection())
            {
                try
                {
                    _logger.Debug(logMessagePrefix + " - Querying data");
                    // The reader opens the connection itself, so this executor never calls Open.
                    return await workloadsReader.ReadData(conn);
                }
                catch (SqlException sqlEx)
                {
                    _logger.Info($"{logMessagePrefix} Query call SQL Exception - {sqlEx.Number}");
                    throw;
                }
                catch (Exception ex)
                {
                    _logger.Error(logMessagePrefix ?? "", ex);
                    throw;
                }
                finally
                {
                    // Close runs before the using block disposes the connection, on success and on
                    // every exception path.
                    conn.Close();
                }
            }
        }

        private SqlConnection GetConnection()
        {
            return new SqlConnection(_connectionString);
        }

        private string GetLogMessagePrefix(string methodName)
        {
            return WorkloadsCollectionUtility.GetLogMessagePrefix(methodName, nameof(WorkloadsSqlServerAsset));
        }
    }
}
