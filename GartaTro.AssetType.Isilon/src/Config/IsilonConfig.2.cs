/*
 * Connection settings for an Isilon host, with the password read and written through
 * SecureStringConverter so that it is held as a SecureString.
 */
using GartaTro.Collector.Common.Helper;
using Newtonsoft.Json;
using System.Security;

namespace GartaTro.AssetType.Isilon.Config
{
    public class IsilonConfig
    {
        public string Host { get; set; }
        public string Username { get; set; }
        [JsonConverter(typeof(SecureStringConverter))]
        public SecureString Password { get; set; }
        public int Port { get; set; } = 8080;
        public bool IgnoreServerCertificateErrors { get; set; }
        /// <summary>
        /// Defaults to 300 seconds, which is five minutes.
        /// </summary>
        public ulong RequestTimeoutSeconds { get; set; } = 300;
    }
}
