/*
 * SSL verification states. Initial is 0 and the default, and Passed is 4.
 */
using System.Security.Cryptography.X509Certificates;

namespace SeltaRio.Utility.Enums
{
    public enum SslVerificationState
    {
        Initial,
        InProgress,
        Invalid,
        Error,
        Passed,
        // GenAI's check of a server's plain-http exporter (reached / not reached) and the
        // Kubernetes scan's unreachable API server.
        HttpValidated,
        NoCertificateFound,
        Unreachable,
    }
}
