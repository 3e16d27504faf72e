using System.Linq;

namespace GartaTro.AssetType.Kubernetes.DataModel
{
    /// <summary>
    /// Sign-in methods the collector can accept; None is the default value of the enum.
    /// </summary>
    public enum AuthenticationMethod
    {
        /// <summary>
        /// The user has not specified a known authentication method
        /// </summary>
        None,
        Token,
        TokenFile,
        Certificate,
        CertificateFile,
        Username,
        /// <summary>
        /// Unknown comes last, so the numeric values of the earlier members stay the same only
        /// while new members are added before it.
        /// </summary>
        Auth,
        /// <summary>
        /// Failsafe for when there are requests from unsupported parameters
        /// </summary>
        Unknown

    }
}
