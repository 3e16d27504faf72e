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
    }
}
