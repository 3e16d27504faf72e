/*
 * Turns a certificate check result into a display state, then into the icon resource name and
 * message the interface shows for that state; unknown states get the Initial icon and text.
 */
using GartaTro.Collector.Common.Http;
using System.Net.Security;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Utility
{
    public static class SslVerificationResultExtensions
    {
        public static SslVerificationState GetSslVerificationState(this SslVerificationResult sslVerificationResult)
        {
            // A recorded policy error of any kind, such as a name mismatch or an untrusted chain,
            // marks the certificate Invalid.
            if (sslVerificationResult.SslPolicyErrors.HasValue && sslVerificationResult.SslPolicyErrors != SslPolicyErrors.None)
            {
                return SslVerificationState.Invalid;
            }

            if (sslVerificationResult.SslPolicyErrors.HasValue)
            {
                return SslVerificationState.Passed;
            }

            // A null SslPolicyErrors, with no outcome recorded, maps to Error, whose message says
            // the server was not reachable.
            return SslVerificationState.Error;
        }

        public static string GetIconName(this SslVerificationState state) => state switch
        {
            SslVerificationState.Initial => "SVG_WhiteInfoInsideBlueCircle",
            SslVerificationState.InProgress => "SVG_SpinningCircle",
            SslVerificationState.Invalid => "SVG_YellowInfoInsideCircle",
            SslVerificationState.Error => "SVG_FullRedCircleWithX",
            SslVerificationState.Passed => "SVG_ClearCheckmarkGreenCircle",
            _ => "SVG_WhiteInfoInsideBlueCircle",
        };

        public static string GetDisplayMessage(this SslVerificationState state) => state switch
        {
            SslVerificationState.Initial => "Server SSL Certificate will be checked.",
            SslVerificationState.InProgress => "Checking SSL Certificate...",
            SslVerificationState.Invalid => "This server has an invalid, expired or untrusted SSL Certificate.",
            SslVerificationState.Error => "Server not reachable. Please try again.",
            SslVerificationState.Passed => "SSL Certificate is valid.",
            _ => "Server SSL Certificate will be checked.",
        };
    }
}
