/*
 * Ties a database name to one of its files and that file's path.
 */
namespace GartaTro.AssetType.SqlServer.Models
{
    public class DatabaseFilePathModel
    {
        public string Database { get; set; }
        public string File { get; set; }
        public string Filepath { get; set; }
    }
}
