/*
 * Reads instance-level facts about the SQL Server through one SERVERPROPERTY query and returns
 * them as a configuration model of strings. The facts include names, clustering, edition, version
 * and build parts, process id, collation, filestream level, and the default data and log paths.
 * ReadData opens the given connection and runs the query, and BindResult maps its single row.
 */
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Interfaces;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads
{
    public class SqlSummaryReader : ISqlSummaryReader
    {
        /// <summary>
        /// A SELECT with no FROM clause returns exactly one row, and a property a server version
        /// does not recognise comes back as NULL rather than failing the query.
        /// </summary>
        private const string CommandText = "SELECT SERVERPROPERTY('MachineName') AS [MachineName], SERVERPROPERTY('ServerName') AS [ServerName],  SERVERPROPERTY('InstanceName') AS [Instance], SERVERPROPERTY('IsClustered') AS [IsClustered], SERVERPROPERTY('ComputerNamePhysicalNetBIOS') AS [ComputerNamePhysicalNetBIOS], SERVERPROPERTY('Edition') AS [Edition], SERVERPROPERTY('ProductLevel') AS [ProductLevel],               SERVERPROPERTY('ProductUpdateLevel') AS [ProductUpdateLevel],   SERVERPROPERTY('ProductVersion') AS [ProductVersion], SERVERPROPERTY('ProductMajorVersion') AS [ProductMajorVersion], SERVERPROPERTY('ProductMinorVersion') AS [ProductMinorVersion], SERVERPROPERTY('ProductBuild') AS [ProductBuild], SERVERPROPERTY('ProductBuildType') AS [ProductBuildType],SERVERPROPERTY('ProductUpdateReference') AS [ProductUpdateReference], SERVERPROPERTY('ProcessID') AS [ProcessID], SERVERPROPERTY('Collation') AS [Collation],SERVERPROPERTY('FilestreamConfiguredLevel') AS [FilestreamConfiguredLevel], SERVERPROPERTY('InstanceDefaultDataPath') AS [InstanceDefaultDataPath], SERVERPROPERTY('InstanceDefaultLogPath') AS [InstanceDefaultLogPath]; ";

        public async Task<SqlServerConfigurationModel> ReadData(SqlConnection connection)
        {
            // The connection must be closed when passed in, since it is opened here.
            await connection.OpenAsync();
            using var command = connection.CreateCommand();
            command.CommandType = CommandType.Text;
            command.CommandText = CommandText;

            using var result = await command.ExecuteReaderAsync();
            // BindResult is synchronous, so its result is returned directly rather than awaited.
            return BindResult(result);
        }

        private SqlServerConfigurationModel BindResult(SqlDataReader reader)
        {
            // The return value of Read is ignored because the query yields one row; the column
            // indexers below read that row.
            reader.Read();

            // Each value goes through ToString, so a NULL property, which arrives as DBNull,
            // becomes an empty string. Numbers become their text form; for example, a process id
            // of 1234 becomes "1234".
            var summary = new SqlServerConfigurationModel()
            {
                MachineName                 = reader["MachineName"].ToString()                  ,
                ServerName                  = reader["ServerName"].ToString()                   ,
                Instance                    = reader["Instance"].ToString()                     ,
                IsClustered                 = reader["IsClustered"].ToString()                  ,
                NetBiosName                 = reader["ComputerNamePhysicalNetBIOS"].ToString()  ,
                Edition                     = reader["Edition"].ToString()                      ,
                ProductVersion              = reader["ProductVersion"].ToString()               ,
                ProductMajorVersion         = reader["ProductMajorVersion"].ToString()          ,
                ProductMinorVersion         = reader["ProductMinorVersion"].ToString()          ,
                ProductBuild                = reader["ProductBuild"].ToString()                 ,
                ProductBuildType            = reader["ProductBuildType"].ToString()             ,
                ProductUpdateReference      = reader["ProductUpdateReference"].ToString()       ,
                ProcessId                   = reader["ProcessID"].ToString()                    ,
                Collation                   = reader["Collation"].ToString()                    ,
                FilestreamConfiguredLevel   = reader["FilestreamConfiguredLevel"].ToString()    ,
                InstanceDefaultDataPath     = reader["InstanceDefaultDataPath"].ToString()      ,
                InstanceDefaultLogPath      = reader["InstanceDefaultLogPath"].ToString()       ,
            };

            return summary;
        }
    }
}
