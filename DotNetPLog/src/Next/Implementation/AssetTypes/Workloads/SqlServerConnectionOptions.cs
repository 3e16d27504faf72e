/*
 * Connection settings for one SQL Server: the data source, a connect timeout in seconds, and a
 * login used only when UseSqlAuthentication is true.
 */
namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads
{
    public class SqlServerConnectionOptions
    {
        public SqlServerConnectionOptions()
        {
            // Defaults to 30 seconds; the query executor rejects 0.
            ConnectTimeout = 30;
        }

        public string Username { get; set; }
        public string Password { get; set; }
        public bool UseSqlAuthentication { get; set; }
        public string DataSource { get; set; }
        public int ConnectTimeout { get; set; }
    }
}
