/*
 * Plain data types for gathering host details: one Xen virtual machine's record, one command to
 * run with its sudo, timeout and optional flags, and shared lists of interface-name prefixes and
 * local address strings.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.Models
{
    public class XenVmInfo
    {
        public string Uuid { get; set; }
        public string Name { get; set; }
        public string State { get; set; }
        public ulong Memory { get; set; }
        public int MaxCpus { get; set; }
        public string HostUuid { get; set; }
    }

    public class SshCommandWrapper
    {
        public string Name { get; set; }
        public string Command { get; set; }
        public bool IsSudo { get; set; }
        /// <summary>
        /// Defaults to 30 seconds unless set otherwise. Being uint, it cannot be negative.
        /// </summary>
        public uint CommandTimeoutSecs { get; set; } = 30; 
        public bool IsOptional { get; set; }
    }

    public static class SshConstants
    {
        public static List<string> NetworkInterfacesPrefixes { get; } = new List<string>()
        {
            "eth", "epn", "enp", "ens", "eno", "em", "p"
        };

        /// <summary>
        /// "fe80" is the IPv6 link-local prefix, not a full address.
        /// </summary>
        public static List<string> LocalIpAddresses { get; } = new List<string>()
        {
            "127.0.0.1", "::1", "fe80"
        };
    }
}
