/*
 * Connection settings for one SQL Server instance. ConnectTimeout starts at 30 seconds, so a
 * configuration that omits it still passes the executor's non-zero check.
 */
namespace GartaTro.AssetType.SqlServer
{
    public class SqlServerConnectionOptions
    {
        public SqlServerConnectionOptions()
        {
            ConnectTimeout = 30;
        }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool UseSqlAuthentication { get; set; }
        public string DataSource { get; set; }
        public int ConnectTimeout { get; set; }
    }
}
