/*
 * Settings for one NetBackup collection: the host and credentials, certificate checking, the
 * per-request timeout, and the page size and day window used when paging results.
 */
namespace GartaTro.AssetType.NetBackup2.Config
{
    public class NetBackup2Config
    {
        public string Host { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        public bool IgnoreServerCertificateErrors { get; set; } = true;
        public uint RequestTimeoutSeconds { get; set; } = 300;

        public int PageSize { get; set; } = 100;
        public int DaysCount { get; set; } = 60;
    }
}
