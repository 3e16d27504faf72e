/*
 * Holds connection settings: cluster address, credentials, optional domain, stack-trace flag and
 * timeout.
 */
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Cohesity.Configurations {
    [ExcludeFromCodeCoverage]
    public class Config : IConfig {
        /// <summary>
        /// The connector reads this value as seconds for HttpClient.Timeout, so the default is five
        /// minutes.
        /// </summary>
        public int ConnectionTimeout { get; set; } = 300;
        public bool IsStackTraceEnabled { get; set; }
        public string ClusterIp { get; set; }
        public string Domain { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
