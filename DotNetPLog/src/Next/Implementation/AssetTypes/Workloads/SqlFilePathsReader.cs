/*
 * Reads every database file on the instance, pairing each database name with its file's logical
 * name and physical path. It returns them as a list ordered by database name. The caller supplies
 * the connection, and ReadData opens it itself.
 */
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Interfaces;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads
{
    public class SqlFilePathsReader: IFilePathsReader
    {
        private const string CommandText = @"SELECT 
                                            sd.NAME [Database]
                                            ,smf.NAME [File]
                                            ,smf.physical_name [Filepath]
                                        FROM 
                                            sys.databases sd WITH (NOLOCK)
                                        INNER JOIN sys.master_files smf WITH (NOLOCK) ON sd.database_id = smf.database_id
                                        ORDER BY sd.name;";

        /// <summary>
        /// The connection must arrive closed, since opening an already open SqlConnection throws;
        /// the query executor passes a new one each time.
        /// </summary>
        public async Task<List<DatabaseFilePathModel>> ReadData(SqlConnection connection)
        {
            await connection.OpenAsync();

            using var command = connection.CreateCommand();
            command.CommandType = System.Data.CommandType.Text;
            command.CommandText = CommandText;

            using var result = await command.ExecuteReaderAsync();
            return await BindResult(result);
        }

        private async Task<List<DatabaseFilePathModel>> BindResult(SqlDataReader reader)
        {
            var model = new List<DatabaseFilePathModel>();
            
            // No rows yield an empty list, not null.
            while (await reader.ReadAsync())
            {
                // Every column is taken as text through ToString, so whatever type the server
                // returns ends up as a string.
                model.Add(new DatabaseFilePathModel()
                {
                    Database = reader["Database"].ToString(),
                    File = reader["File"].ToString(),
                    Filepath = reader["Filepath"].ToString()
                });
            }

            return model;
        }
    
    }
}
