/*
 * Reads each database's size and transaction log usage by joining sys.databases to three
 * performance counters per database. Each row is bound into one inventory item. Connection
 * handling matches the other readers: it opens the caller's connection and disposes only its own
 * command and reader.
 */
using GartaTro.AssetType.SqlServer.Interfaces;
using GartaTro.AssetType.SqlServer.Models;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace GartaTro.AssetType.SqlServer
{
    public class SqlInventoryReader : ISqlInventoryReader, IWorkloadsSqlReader<SqlServerInventoryModel>
    {
        /// <summary>
        /// Each counter is matched by an instance_name equal to the database name and by a
        /// counter_name prefix, and KB values are divided by 1024.0 to give MB. For example, 2048
        /// KB of log with 512 KB used gives LogSizeMB 2.00, LogUsedMB 0.50 and LogUsedPercentage
        /// 0.25 * 100 = 25.00. The ratio is rounded to two places before the multiply, so 1 of 3 KB
        /// gives 33.00. The log_size &gt; 0 filter keeps that division from dividing by zero.
        /// </summary>
        private const string CommandText = @"SELECT   
                                            database_id DatabaseId,  
                                            name DatabaseName,  
                                            CONVERT(DECIMAL(18,2), database_size.cntr_value/1024.0) AS [DatabaseSizeMB], 
                                            CONVERT(DECIMAL(18,2), log_size.cntr_value/1024.0) AS [LogSizeMB],  
                                            CONVERT(DECIMAL(18,2), log_usage.cntr_value/1024.0) AS [LogUsedMB],  
                                            CAST(CAST(log_usage.cntr_value AS FLOAT) / CAST(log_size.cntr_value AS FLOAT)AS DECIMAL(18,2)) * 100 AS [LogUsedPercentage],  
                                            log_reuse_wait_desc AS [LogReuseWaitDescription],   
                                            compatibility_level AS [DBCompatibilityLevel],  
                                            recovery_model_desc AS [RecoveryModel]  
                                            FROM  sys.databases WITH (NOLOCK)  
                                            INNER JOIN  sys.dm_os_performance_counters AS log_usage WITH (NOLOCK) ON name = log_usage.instance_name  
                                            INNER JOIN  sys.dm_os_performance_counters AS log_size WITH (NOLOCK) ON name = log_size.instance_name  
                                            INNER JOIN sys.dm_os_performance_counters AS database_size WITH (NOLOCK) ON name = database_size.instance_name
                                            WHERE  log_usage.counter_name LIKE N'Log File(s) Used Size (KB)%' AND
                                            log_size.counter_name LIKE N'Log File(s) Size (KB)%' AND 
                                            database_size.counter_name LIKE N'Data File(s) Size (KB)%' AND 
                                            log_size.cntr_value > 0  ORDER BY  DatabaseId;";

        /// <summary>
        /// Same contract as the other readers: the connection must arrive closed and is left open
        /// for the caller's executor to close.
        /// </summary>
        public async Task<SqlServerInventoryModel> ReadData(SqlConnection connection)
        {
            await connection.OpenAsync();

            using SqlCommand command = connection.CreateCommand();
            command.CommandType = CommandType.Text;
            command.CommandText = CommandText;

            using SqlDataReader reader = await command.ExecuteReaderAsync();

            return await BindResult(reader);
        }

        private async Task<SqlServerInventoryModel> BindResult(SqlDataReader reader)
        {
            var model = new SqlServerInventoryModel();

            // Each row found adds one item; a query that matches no databases leaves
            // InventoryItems as it was when the model was created.
            while (await reader.ReadAsync())
            {
                // Numeric columns go through ToString and decimal.Parse. A NULL value would become
                // an empty string, and Parse would throw FormatException.
                model.InventoryItems.Add(new SqlServerInventoryItemModel
                {
                    DatabaseId = reader["DatabaseId"].ToString(),
                    DatabaseName = reader["DatabaseName"].ToString(),
                    DatabaseFileSizeMb = decimal.Parse(reader["DatabaseSizeMB"].ToString()),
                    LogSizeMb = decimal.Parse(reader["LogSizeMB"].ToString()),
                    LogUsedMb = decimal.Parse(reader["LogUsedMB"].ToString()),
                    LogUsedPercentage = decimal.Parse(reader["LogUsedPercentage"].ToString()),
                    LogReuseWaitDescription = reader["LogReuseWaitDescription"].ToString(),
                    DbCompatibilityLevel = reader["DBCompatibilityLevel"].ToString(),
                    RecoveryModel = reader["RecoveryModel"].ToString()
                });
            }

            return model;
        }
    }
}
