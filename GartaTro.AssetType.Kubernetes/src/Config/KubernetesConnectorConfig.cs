/*
 * Settings for a single connection: base URL, CA certificate, one named auth entry, a
 * certificate-error switch and a request timeout in seconds.
 */
using GartaTro.AssetType.Kubernetes.Models;

namespace GartaTro.AssetType.Kubernetes.Config
{
    public class KubernetesConnectorConfig
    {
        public string BaseUrl { get; set; }

        public string CaCertificate { get; set; }

        public NamedAuthInfo NamedAuthInfo { get; set; }
        public bool IgnoreServerCertificateErrors { get; set; }

        public ulong RequestTimeoutSeconds { get; set; } = 300; // 5 mins
    }
}
