/*
 * Plain settable holder for the connection details (host, port, user) and the detected system
 * facts: mode, version text, parsed version parts, host names and partner details.
 */
using System;

namespace GartaTro.AssetType.NetApp.Config
{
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
        /// <summary>
        /// Numeric version parts sit beside the text versions, and nothing here keeps the two in
        /// step.
        /// </summary>
        public int VersionMajor { get; set; }
        public int VersionMinor { get; set; }
        public string VersionRel { get; set; }
        public string HostName { get; set; }
        public string PartnerHostName { get; set; }
        public string PartnerHost { get; set; }
        public bool Is7ModeInHa { get; set; }
    }
}
