/*
 * Connection settings of the SSH asset type, as the session reads them from a collection script.
 * ElevationMethod is the name of a GartaTro.Ssh.Client.ElevationMethod value ("none", "sudo", "su",
 * "doas", "pkexec"; any case). Passwords travel as SecureString.
 */
using GartaTro.Collector.Common.Helper;
using Newtonsoft.Json;
using System;
using System.Security;

namespace GartaTro.AssetType.Ssh.Configuration
{
    public class SshConfig
    {
        public string Host { get; set; }
        public ushort Port { get; set; } = 22;
        public string SshUsername { get; set; }
        [JsonConverter(typeof(SecureStringConverter))]
        public SecureString SshPassword { get; set; }
        public string ElevationMethod { get; set; }
        public string SuUsername { get; set; }
        [JsonConverter(typeof(SecureStringConverter))]
        public SecureString SuPassword { get; set; }
        public TimeSpan ConnectionTimeout { get; set; } = TimeSpan.FromSeconds(30);
        public bool IncludeKubernetes { get; set; }
        public bool IncludeInstalledApps { get; set; }
    }
}
