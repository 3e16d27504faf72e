/*
 * Settings for reaching clusters: the config file entries to read, a switch for ignoring server
 * certificate errors, and a per-request timeout in seconds.
 */
using GartaTro.AssetType.Kubernetes.Models;
using System.Collections.Generic;

namespace GartaTro.AssetType.Kubernetes.Config
{
    public class KubernetesConfig
    {
        public IEnumerable<KubernetesConfigEntry> ConfigFiles { get; set; }

        public bool IgnoreServerCertificateErrors { get; set; }

        public ulong RequestTimeoutSeconds { get; set; } = 300; // 5 mins
    }
}
