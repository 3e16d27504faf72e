/*
 * Classifies upload names as .bin files built only from letters, digits, underscores and hyphens,
 * split by whether "impl" appears in any letter case.
 */
using System;
using System.Text.RegularExpressions;

namespace GartaTro.AssetType.PowerMax.Helpers
{
    public static class FileNameValidator
    {
        public static bool ValidateImplFileName(string fileName)
        {
            return !string.IsNullOrEmpty(fileName)
                && Regex.IsMatch(fileName, "^[a-zA-Z0-9_\\-]*impl[a-zA-Z0-9_\\-]*\\.bin$", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(5.0));
        }

        /// <summary>
        /// The lookahead rejects any name containing impl, so a name can pass at most one of these
        /// two checks.
        /// </summary>
        public static bool ValidateSymBinFileName(string fileName)
        {
            return !string.IsNullOrEmpty(fileName)
                && Regex.IsMatch(fileName, "^(?!.*impl)[a-zA-Z0-9_\\-]*\\.bin$", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(5.0));
        }
    }
}
