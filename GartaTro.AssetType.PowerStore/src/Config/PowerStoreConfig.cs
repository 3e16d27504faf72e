using System.Security;
using GartaTro.Collector.Common.Helper;
using Newtonsoft.Json;

namespace GartaTro.AssetType.PowerStore.Config
{
    /// <summary>
    /// Connection settings of a PowerStore array. Host may carry a port ("host:port"); the REST
    /// API is reached at https://{Host}/api/rest/.
    /// </summary>
    public class PowerStoreConfig
    {
        public string Host { get; set; }
        public string Username { get; set; }
        [JsonConverter(typeof(SecureStringConverter))]
        public SecureString Password { get; set; }
        public bool IgnoreServerCertificateErrors { get; set; }
        /// <summary>
        /// Zero means unset; the connector then uses 1200 seconds.
        /// </summary>
        public uint RequestTimeoutSeconds { get; set; }
        /// <summary>
        /// Page size (limit) of paged requests; the adaptor keeps it within 1..10,000.
        /// </summary>
        public uint MaxRecordsPerRequest { get; set; } = 1000;
    }
}
