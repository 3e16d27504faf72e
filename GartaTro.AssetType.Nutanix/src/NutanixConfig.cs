using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Models;

namespace GartaTro.AssetType.Nutanix
{
    /// <summary>
    /// Connection settings for one Prism endpoint (address, port, provider type), plus a stack-trace flag.
    /// </summary>
    public class NutanixConfig : INutanixConfig
    {
        public bool IsStackTraceEnabled { get; set; }

        public string PrismIp { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Port { get; set; }

        public ProviderType ProviderType { get; set; }
    }
}
