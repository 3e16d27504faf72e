/*
 * Nested result model: KubernetesInformation maps string keys to KubeConfigInformation, which
 * holds clusters and warnings, and each cluster holds its users with their authentication method.
 * Each constructor starts its collections empty rather than null, so callers can add to them at
 * once, though a setter can still replace one with null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace GartaTro.AssetType.Kubernetes.Config
{

    public class KubernetesInformation
    {
        public KubernetesInformation()
        {
            Resources = new Dictionary<string, KubeConfigInformation>();
        }
        public Dictionary<string, KubeConfigInformation> Resources { get; set; }
    }

    public class KubeConfigInformation
    {
        public KubeConfigInformation()
        {
            Clusters = new List<KubernetesClusterInformation>();
            Warnings = new List<string>();
        }
        public List<KubernetesClusterInformation> Clusters { get; set; }

        public List<string> Warnings { get; set; }
    }

    public class KubernetesClusterInformation
    {
        public KubernetesClusterInformation()
        {
            ClusterUsers = new List<ClusterUser>();
        }
        public string ClusterServer { get; set; }

        public List<ClusterUser> ClusterUsers { get; set; }

        public string ClusterName { get; set; }

        public bool HasErrors { get; set; }
    }

    public class ClusterUser
    {
        public string Name { get; set; }

        /// <summary>
        /// StringEnumConverter makes Newtonsoft.Json write the enum as its member name instead of
        /// its number, and read it back from that name.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public DataModel.AuthenticationMethod AuthenticationMethod { get; set; }
    }
}
