/*
 * Holds shared string lists used to match network interface names and local IP addresses.
 */
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.Models
{
    public static class SshConstants
    {
        /// <summary>
        /// Entries are name prefixes, not full names; the single letter "p" matches any name
        /// starting with p.
        /// </summary>
        public static List<string> NetworkInterfacesPrefixes { get; } = new List<string>
        {
            "eth",
            "epn",
            "enp",
            "ens",
            "eno",
            "em",
            "p"
        };

        /// <summary>
        /// "fe80" is the start of IPv6 link-local addresses rather than one full address.
        /// </summary>
        public static List<string> LocalIpAddresses { get; } = new List<string>
        {
            "127.0.0.1",
            "::1",
            "fe80"
        };
    }
}
