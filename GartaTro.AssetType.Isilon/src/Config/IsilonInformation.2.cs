/*
 * Collected details for one Isilon host: the host and user strings, the API version, and the
 * connection and cluster configuration as raw JSON objects.
 */
using Newtonsoft.Json.Linq;

namespace GartaTro.AssetType.Isilon.Config
{
    public class IsilonInformation
    {
        public string Host { get; set; }
        public string User { get; set; }
        public JObject ConnectionInfo { get; set; }
        public string ApiVersion { get; set; }
        public JObject ClusterConfig { get; set; }
    }
}
