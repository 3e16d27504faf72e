using GartaTro.AssetType.Kubernetes.Models;
using System.Collections.Generic;

namespace GartaTro.AssetType.Kubernetes.Config
{
    /// <summary>
    /// One target cluster taken from a config file. Only this assembly can set CaCertificate,
    /// IgnoreServerCertificateErrors and ErrorMessage.
    /// </summary>
    public class KubernetesTargetConfig
    {
        public string Name { get; set; }

        public string ServerAddress { get; set; }

        public List<NamedAuthInfo> Users { get; set; }

        public string CaCertificate { get; internal set; }

        public bool IgnoreServerCertificateErrors { get; internal set; }

        /// <summary>
        /// Setting this is internal only, so callers read the result but cannot set it.
        /// </summary>
        public string ErrorMessage { get; internal set; }
    }
}
