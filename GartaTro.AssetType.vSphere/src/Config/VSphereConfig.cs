/*
 * Defines the connection settings the adaptor reads and the two gather type strings that choose
 * between a logged-in inventory collection and a probe without a session.
 */
using GartaTro.Collector.Common.Helper;
using Newtonsoft.Json;
using System.Security;

namespace GartaTro.AssetType.vSphere.Config {
    public class VSphereConfig {

        public VSphereConfig() {
            // Any value other than exactly networkScan, null included, makes the adaptor log in
            // and collect the full inventory.
            GatherType = VSphereGatherType.Config;
        }

        public string ServerAddress { get; set; }
        public string Username { get; set; }

        [JsonConverter(typeof(SecureStringConverter))]
        public SecureString Password { get; set; }

        public bool IgnoreServerCertificateErrors { get; set; }
        public string GatherType { get; set; }
    }

    public static class VSphereGatherType {
        public const string Config = "config";
        public const string NetworkScan = "networkScan";
    }
}
