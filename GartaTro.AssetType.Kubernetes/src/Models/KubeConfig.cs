using System.Collections.Generic;
using System.Security;
using YamlDotNet.Serialization;

namespace GartaTro.AssetType.Kubernetes.Models
{
    /// <summary>
    /// A kubeconfig file as YamlDeserializer reads it (camel case keys; the hyphenated keys carry an
    /// alias). Secrets are read straight into SecureStrings.
    /// </summary>
    public class KubeConfig
    {
        public List<NamedCluster> Clusters { get; set; }

        public List<NamedAuthInfo> Users { get; set; }

        public List<NamedContext> Contexts { get; set; }
    }

    public class NamedCluster
    {
        public string Name { get; set; }

        public ClusterEndpoint Cluster { get; set; }
    }

    public class ClusterEndpoint
    {
        public string Server { get; set; }

        [YamlMember(Alias = "certificate-authority-data", ApplyNamingConventions = false)]
        public string CertificateAuthorityData { get; set; }

        [YamlMember(Alias = "insecure-skip-tls-verify", ApplyNamingConventions = false)]
        public bool InsecureSkipTlsVerify { get; set; }
    }

    public class NamedContext
    {
        public string Name { get; set; }

        public ContextDetails Context { get; set; }
    }

    public class ContextDetails
    {
        public string Cluster { get; set; }

        public string User { get; set; }
    }

    public class NamedAuthInfo
    {
        public string Name { get; set; }

        public AuthInfo User { get; set; }
    }

    public class AuthInfo
    {
        public SecureString Token { get; set; }

        public string TokenFile { get; set; }

        [YamlMember(Alias = "client-certificate-data", ApplyNamingConventions = false)]
        public SecureString ClientCertificateData { get; set; }

        [YamlMember(Alias = "client-key-data", ApplyNamingConventions = false)]
        public SecureString ClientKeyData { get; set; }

        [YamlMember(Alias = "client-certificate", ApplyNamingConventions = false)]
        public string ClientCertificate { get; set; }

        [YamlMember(Alias = "client-key", ApplyNamingConventions = false)]
        public string ClientKey { get; set; }

        public string Username { get; set; }

        public SecureString Password { get; set; }

        [YamlMember(Alias = "auth-provider", ApplyNamingConventions = false)]
        public Dictionary<string, object> AuthProvider { get; set; }
    }
}
