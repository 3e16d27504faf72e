/*
 * Reads a single row of server-level properties through SERVERPROPERTY: names, edition, version
 * parts, build, collation and default paths. The row is mapped into one configuration model, with
 * every value kept as a string.
 */
using GartaTro.AssetType.SqlServer.Interfaces;
using GartaTro.AssetType.SqlServer.Models;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace GartaTro.AssetType.SqlServer
{
    public class SqlSummaryReader : ISqlSummaryReader, IWorkloadsSqlReader<SqlServerConfigurationModel>
    {
        /// <summary>
        /// The column aliases here must match the names BindResult reads. Renaming only one side
        /// makes the reader's indexer throw IndexOutOfRangeException at bind time.
        /// </summary>
        private const string CommandText = "SELECT SERVERPROPERTY('MachineName') AS [MachineName], SERVERPROPERTY('ServerName') AS [ServerName],  " +
                                           "SERVERPROPERTY('InstanceName') AS [Instance], SERVERPROPERTY('IsClustered') AS [IsClustered], " +
                                           "SERVERPROPERTY('ComputerNamePhysicalNetBIOS') AS [ComputerNamePhysicalNetBIOS], " +
                                           "SERVERPROPERTY('Edition') AS [Edition], SERVERPROPERTY('ProductLevel') AS [ProductLevel],               " +
                                           "SERVERPROPERTY('ProductUpdateLevel') AS [ProductUpdateLevel],   " +
                                           "SERVERPROPERTY('ProductVersion') AS [ProductVersion], " +
                                           "SERVERPROPERTY('ProductMajorVersion') AS [ProductMajorVersion], " +
                                           "SERVERPROPERTY('ProductMinorVersion') AS [ProductMinorVersion], " +
                                           "SERVERPROPERTY('ProductBuild') AS [ProductBuild], " +
                                           "SERVERPROPERTY('ProductBuildType') AS [ProductBuildType]," +
                                           "SERVERPROPERTY('ProductUpdateReference') AS [ProductUpdateReference], " +
                                           "SERVERPROPERTY('ProcessID') AS [ProcessID], SERVERPROPERTY('Collation') AS [Collation]," +
                                           "SERVERPROPERTY('FilestreamConfiguredLevel') AS [FilestreamConfiguredLevel], " +
                                           "SERVERPROPERTY('InstanceDefaultDataPath') AS [InstanceDefaultDataPath], " +
                                           "SERVERPROPERTY('InstanceDefaultLogPath') AS [InstanceDefaultLogPath]; ";

        /// <summary>
        /// Opens the connection passed in; the caller owns it and is responsible for closing it.
        /// The command and reader are disposed here before the connection is handed back.
        /// </summary>
        public async Task<SqlServerConfigurationModel> ReadData(SqlConnection connection)
        {
            await connection.OpenAsync();

            using SqlCommand command = connection.CreateCommand();
            command.CommandType = CommandType.Text;
            command.CommandText = CommandText;

            using SqlDataReader reader = await command.ExecuteReaderAsync();

            // BindResult runs synchronously on the open reader. The using declarations dispose the
            // reader and command only at method exit, after binding is done.
            return BindResult(reader);
        }

        private SqlServerConfigurationModel BindResult(SqlDataReader reader)
        {
            // A SELECT with no FROM clause always yields exactly one row, so the result of Read is
            // not checked. Without a row, the column reads below would throw
            // InvalidOperationException.
            reader.Read();

            return new SqlServerConfigurationModel
            {
                MachineName = reader["MachineName"].ToString(),
                ServerName = reader["ServerName"].ToString(),
                Instance = reader["Instance"].ToString(),
                IsClustered = reader["IsClustered"].ToString(),
                NetBiosName = reader["ComputerNamePhysicalNetBIOS"].ToString(),
                Edition = reader["Edition"].ToString(),
                ProductVersion = reader["ProductVersion"].ToString(),
                ProductMajorVersion = reader["ProductMajorVersion"].ToString(),
                ProductMinorVersion = reader["ProductMinorVersion"].ToString(),
                ProductBuild = reader["ProductBuild"].ToString(),
                ProductBuildType = reader["ProductBuildType"].ToString(),
                ProductUpdateReference = reader["ProductUpdateReference"].ToString(),
                ProcessId = reader["ProcessID"].ToString(),
                Collation = reader["Collation"].ToString(),
                FilestreamConfiguredLevel = reader["FilestreamConfiguredLevel"].ToString(),
                InstanceDefaultDataPath = reader["InstanceDefaultDataPath"].ToString(),
                InstanceDefaultLogPath = reader["InstanceDefaultLogPath"].ToString()
            };
        }
    }
}
