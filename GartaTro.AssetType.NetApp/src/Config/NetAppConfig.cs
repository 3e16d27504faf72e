/*
 * Connection settings shared by the SSH and HTTP paths of the connectors: a Port of 0 becomes 22,
 * a RequestTimeoutSeconds of 0 keeps the HTTP handler's default, and UseHttp selects http over
 * https.
 */
namespace GartaTro.AssetType.NetApp.Config
{
    public class NetAppConfig
    {
        public string Host { get; set; }
        public ushort Port { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public uint RequestTimeoutSeconds { get; set; }
        public bool IgnoreServerCertificateErrors { get; set; }
        public bool UseHttp { get; internal set; }
        public int VolumesPerRequest { get; set; } = 500;

    }
}
