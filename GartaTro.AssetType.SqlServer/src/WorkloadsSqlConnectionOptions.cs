/*
 * Top-level shape of the asset configuration JSON, holding the SQL Server and WMI connection
 * settings as separate sections.
 */
using GartaTro.AssetType.SqlServer.Performance;

namespace GartaTro.AssetType.SqlServer
{
    public class WorkloadsSqlConnectionOptions
    {
        public SqlServerConnectionOptions SqlServerConnectionOptions { get; set; }
        public WmiConnectionOptions WmiConnectionOptions { get; set; }
    }
}
