/*
 * Holds the target host and optional explicit credentials that WmiDiskActivityReader uses to build
 * its WMI connection scope.
 */
namespace GartaTro.AssetType.SqlServer.Performance
{
    public class WmiConnectionOptions
    {
        public bool OverrideAuthentication { get; set; }
        public string Host { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
    }
}
