using Newtonsoft.Json.Linq;

namespace GartaTro.AssetType.Isilon.Config
{
    /// <summary>
    /// A class containing Isilon Connection Information and Configuration
    /// </summary>
    public class IsilonInformation
    {
        /// <summary>
        /// The Hostname/IP Address of the Isilon management
        /// Interface.
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// Username Used to Connect to Isilon.
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// Holds the Connection Information.
        /// </summary>
        public JObject ConnectionInfo { get; set; }

        /// <summary>
        /// Holds the API Version.
        /// </summary>
        public string ApiVersion { get; set; }

        /// <summary>
        /// Holds the Cluster Config.
        /// </summary>
        public JObject ClusterConfig { get; set; }
    }
}
