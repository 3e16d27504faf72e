/*
 * Connection settings for an Isilon endpoint: host, port (8080 unless set), credentials,
 * certificate-error tolerance and a request timeout of 300 seconds unless set. The password is
 * read from JSON by SecureStringConverter.
 */
using Newtonsoft.Json;
using GartaTro.Collector.Common.Helper;
using System.Security;

namespace GartaTro.AssetType.Isilon.Config
{
	public class IsilonConfig
    {
        public string Host { get; set; }
        public int Port { get; set; } = 8080;
        public string Username { get; set; }
        [JsonConverter(typeof(SecureStringConverter))]
        public SecureString Password { get; set; }
        public bool IgnoreServerCertificateErrors { get; set; }
        public ulong RequestTimeoutSeconds { get; set; } = 300;

    }
}
