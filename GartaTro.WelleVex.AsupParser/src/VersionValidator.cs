/*
 * Throws VersionNotSupportedException, unwrapped, unless the version text contains one of the
 * listed releases. Unlike the check in Validator, no whitespace is needed before the release.
 */
using GartaTro.WelleVex.AsupParser.Core.Exceptions;
using GartaTro.WelleVex.AsupParser.Interfaces;
using System;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser
{
    public class VersionValidator : IVersionValidator
    {
        public void ValidateVersion(string version)
        {
            // The match gives up after two seconds and throws RegexMatchTimeoutException.
            var match = Regex.Match(version, "(8\\.7|8\\.6|8\\.5|8\\.4|8\\.3|8\\.1|8\\.0|7\\.13|7\\.12|7\\.11|7\\.10|7\\.9|7\\.8|7\\.7|7\\.6|7\\.5|7\\.4|7\\.3|7\\.2|7\\.1|7\\.0)", RegexOptions.None, TimeSpan.FromSeconds(2));
            if (!match.Success)
            {
                throw new VersionNotSupportedException("Unsupported DD OS version");
            }
        }
    }
}
