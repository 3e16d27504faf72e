/*
 * Reads per-database size and log usage for the instance and returns an inventory model with one
 * item per database, ordered by database id. The query joins sys.databases three times to the
 * performance-counter view, matching the database name to the counter instance name. These joins
 * pick up data size, log size and log used size in KB. ReadData opens the given connection and
 * runs the query, and BindResult converts each row.
 */
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Interfaces;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads
{
    public class SqlInventoryReader : ISqlInventoryReader
    {
        /// <summary>
        /// KB counters are divided by 1024.0 and rounded to two places; for example, 10240 KB gives
        /// 10.00 MB. The percentage is the used/size ratio rounded to two places and then
        /// multiplied by 100, so 512 KB used of 2048 KB gives 0.25 and then 25.00. The log_size
        /// &gt; 0 filter keeps that ratio from dividing by zero and drops any database whose log
        /// size counter is zero.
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

        public async Task<SqlServerInventoryModel> ReadData(SqlConnection connection)
        {
            // As with the other readers, the connection must be closed when passed in, since it is
            // opened here.
            await connection.OpenAsync();

            using var command = connection.CreateCommand();
            command.CommandType = CommandType.Text;
            command.CommandText = CommandText;

            using var result = await command.ExecuteReaderAsync();
            return await BindResult(result);
        }

        private async Task<SqlServerInventoryModel> BindResult(SqlDataReader reader)
        {
            var model = new SqlServerInventoryModel();
            
            while (await reader.ReadAsync())
            {
                // DatabaseId is kept as text, while the sizes are parsed back to decimal from
                // their string form. A NULL size, whose text is empty, would therefore make
                // decimal.Parse throw.
                model.InventoryItems.Add(new SqlServerInventoryItemModel()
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
