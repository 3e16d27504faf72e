/*
 * Lists every database file on the instance with its owning database and physical path, one model
 * per row, ordered by database name. The caller passes in an unopened connection and keeps
 * ownership of it. This reader opens it, disposes its own command and reader, and leaves closing
 * the connection to the caller.
 */
using GartaTro.AssetType.SqlServer.Interfaces;
using GartaTro.AssetType.SqlServer.Models;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace GartaTro.AssetType.SqlServer
{
    public class SqlFilePathsReader : IFilePathsReader, IWorkloadsSqlReader<List<DatabaseFilePathModel>>
    {
        /// <summary>
        /// The inner join drops any database with no rows in sys.master_files. NOLOCK reads without
        /// taking shared locks, so rows can reflect changes still in progress.
        /// </summary>
        private const string CommandText = @"SELECT 
                                            sd.NAME [Database]
                                            ,smf.NAME [File]
                                            ,smf.physical_name [Filepath]
                                        FROM 
                                            sys.databases sd WITH (NOLOCK)
                                        INNER JOIN sys.master_files smf WITH (NOLOCK) ON sd.database_id = smf.database_id
                                        ORDER BY sd.name;";

        public async Task<List<DatabaseFilePathModel>> ReadData(SqlConnection connection)
        {
            // Opening a connection that is already open throws InvalidOperationException, so
            // callers must pass a closed connection.
            await connection.OpenAsync();

            using SqlCommand command = connection.CreateCommand();
            command.CommandType = CommandType.Text;
            command.CommandText = CommandText;

            using SqlDataReader reader = await command.ExecuteReaderAsync();

            return await BindResult(reader);
        }

        private async Task<List<DatabaseFilePathModel>> BindResult(SqlDataReader reader)
        {
            var model = new List<DatabaseFilePathModel>();

            // An empty result set gives an empty list, not null. A NULL column becomes an empty
            // string through DBNull.ToString().
            while (await reader.ReadAsync())
            {
                model.Add(new DatabaseFilePathModel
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
