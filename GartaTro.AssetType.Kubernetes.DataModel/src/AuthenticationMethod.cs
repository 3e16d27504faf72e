using System.Linq;

namespace GartaTro.AssetType.Kubernetes.DataModel
{
    /// <summary>
    /// Sign-in methods the collector can accept; NoAuthentication is the default value of the enum.
    /// </summary>
    public enum AuthenticationMethod
    {
        /// <summary>
        /// The user has not specified a known authentication method
        /// </summary>
        NoAuthentication,
        BearerToken,
        TokenFile,
        X509Certificate,
        ClientCertificateFiles,
        Basic,
        /// <summary>
        /// Unknown comes last, so the numeric values of the earlier members stay the same only
        /// while new members are added before it.
        /// </summary>
        AuthProviders,
        /// <summary>
        /// Failsafe for when there are requests from unsupported parameters
        /// </summary>
        Unknown

    }
}
