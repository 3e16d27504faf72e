using GartaTro.AssetType.Nutanix.Resources;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.AssetType.Nutanix
{
    /// <summary>
    /// Configuration for the NUTANIX asset collector.
    /// </summary>
    public interface INutanixConfig
    {
        /// <summary>
        /// Nothing shown here reads this flag.
        /// </summary>
        bool IsStackTraceEnabled { get; set; }

        /// <summary>
        /// Prism Element controller ip address.
        /// </summary>
        string PrismElementIp { get; set; }

        /// <summary>
        /// Username.
        /// </summary>
        string Username { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        string Password { get; set; }
    }
}
