using GartaTro.Collector.Nutanix.Configurations;

namespace GartaTro.AssetType.Nutanix
{
    /// <summary>
    /// Connection settings for one Prism Element endpoint, plus a stack-trace flag.
    /// </summary>
    public class NutanixConfig : INutanixConfig
    {
        public bool IsStackTraceEnabled { get; set; }

        public string PrismElementIp { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
