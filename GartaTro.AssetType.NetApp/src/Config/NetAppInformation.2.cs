/*
 * A plain settable record of an array's connection and version details: host, port, user, mode,
 * version parts and partner host fields. It has no logic of its own.
 */
using GartaTro.AssetType.NetApp.Helper;
using GartaTro.AssetType.NetApp.Contracts;

using System;
using Newtonsoft.Json;
using Renci.SshNet;

namespace GartaTro.AssetType.NetApp.Config
{
    /// <summary>
    /// Until they are set, flags read false, version numbers 0 and strings null.
    /// </summary>
    public class NetAppInformation
    {
        public string Host { get; set; }

        public ushort Port { get; set; }

        public string User { get; set; }

        public string NetAppMode { get; set; }

        public string NetAppVersion { get; set; }

        public string Version { get; set; }

        public bool Is7Mode { get; set; }

        public bool IsUsingHttpForPerformance { get; set; }

        public int VersionMajor { get; set; }

        public int VersionMinor { get; set; }

        public string VersionRel { get; set; }

        public string HostName { get; set; }

        public string PartnerHostName { get; set; }

        public string PartnerHost { get; set; }

        public bool Is7ModeInHa { get; set; }
    }
}
