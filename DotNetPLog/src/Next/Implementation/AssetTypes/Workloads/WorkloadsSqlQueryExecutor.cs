/*
 * Builds one connection string from SqlServerConnectionOptions at construction and serves each
 * QueryAsync call with a new SqlConnection made from it. The reader opens that connection, and
 * this class closes it. Failures are logged and then rethrown unchanged: SQL errors at Info with
 * their number, others at Error. SqlConnectionTester derives from this class to reuse
 * GetConnectionString.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Collector.Common.Interfaces;
using Collector.Next;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Interfaces;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads
{
    /// <summary>
    /// Runs SQL readers against the underlying SQL Server instance.
    /// Connection string is generated to connect the underlying SQL Server instance. The connection is closed and disposed after
    /// each query.
    /// </summary>
    public class WorkloadsSqlQueryExecutor : IWorkloadsSqlQueryExecutor
    {
        private readonly ITrace _logger;
        private readonly string _connectionString;
        private readonly SqlServerConnectionOptions _config;

        public WorkloadsSqlQueryExecutor(ITrace logger, SqlServerConnectionOptions config)
        {
            logger.NotNull(nameof(logger));
            config.NotNull(nameof(config));

            // A zero timeout is rejected before any connection string is built; other values go to
            // the builder as they are.
            if (config.ConnectTimeout == 0)
                throw new ArgumentException("Invalid ConnectTimeout value - Cannot have a timeout of 0");

            _logger = logger;
            _config = config;
            // Must run after _logger and _config are set, because GetConnectionString reads both.
            _connectionString = GetConnectionString();
        }

        protected string GetConnectionString()
        {
            var logMessagePrefix = GetLogMessagePrefix(nameof(GetConnectionString));
            // Without SQL authentication the connection uses Windows integrated security, and
            // Username and Password are ignored.
            var builder = new SqlConnectionStringBuilder()
            {
                IntegratedSecurity = !_config.UseSqlAuthentication,
                DataSource = _config.DataSource,
                ConnectTimeout = _config.ConnectTimeout
            };

            // We are configured to use SQL Authentication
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
            // The type argument is part of the prefix; for example, the inventory reader gives
            // [WorkloadsSqlQueryExecutor].][QueryAsync<SqlServerInventoryModel>].
            var logMessagePrefix = WorkloadsCollectionUtility.GetLogMessagePrefix($"{nameof(QueryAsync)}<{typeof(T).Name}>", nameof(WorkloadsSqlQueryExecutor));

            using (var conn = GetConnection())
            {
                try
                {
                    _logger.Debug($"{logMessagePrefix} - Querying data");

                    // The reader receives the connection closed and opens it itself, so each query
                    // gets its own connection lifetime.
                    T data = await workloadsReader.ReadData(conn);
                    return data;
                }
                catch (SqlException ex)
                {
                    var msg = $"{logMessagePrefix} Query call SQL Exception - {ex.Number}";
                    _logger.Info(msg);
                    throw;
                }
                catch (Exception ex )
                {
                    _logger.Error(logMessagePrefix, ex);
                    throw;
                }
                finally
                {
                    // The connection is closed even when the reader throws, and the using block
                    // then disposes it.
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
            return "[WorkloadsSqlServerAsset].][" + methodName + "]";
        }
    }
}
