/*
 * Settings for reaching the array over SSH: address, port, login and a command timeout.
 */
using System;
using Renci.SshNet;

namespace GartaTro.AssetType.ThreePar.Config
{
    public class ThreeParConfig
    {
        public string Host {get; set;}
        /// <summary>
        /// A ushort limits the port to 0–65535, and it is 0 unless a value is set.
        /// </summary>
        public ushort Port {get; set;}
        public string User { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Defaults to 300 seconds, which is five minutes.
        /// </summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(300);
    }
}
