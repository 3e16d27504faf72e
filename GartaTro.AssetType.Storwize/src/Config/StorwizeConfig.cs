/*
 * Settings for reaching the array over SSH and SCP: address, port, login and a connection timeout.
 */
using System;

namespace GartaTro.AssetType.Storwize.Config
{
    public class StorwizeConfig
    {
        public string Host { get; set; }
        /// <summary>
        /// 0 unless a value is set; the connector then uses the SSH port 22.
        /// </summary>
        public ushort Port { get; set; }
        public string User { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Limits connection setup only. Defaults to 300 seconds, like the 3Par timeout.
        /// </summary>
        public TimeSpan ConnectionTimeout { get; set; } = TimeSpan.FromSeconds(300);
    }
}
