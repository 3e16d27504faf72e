/*
 * Turns text such as "GENERAL INFO" into an identifier like "GeneralInfo"; null passes through
 * unchanged.
 */
using System.Globalization;

namespace GartaTro.WelleVex.AsupParser.Extensions
{
    public static class StringExtensions
    {
        public static string ToPascalCase(this string value)
        {
            if (value != null)
            {
                var textInfo = CultureInfo.CurrentCulture.TextInfo;
                // Lowering first matters because ToTitleCase leaves all-uppercase words as they
                // are.
                value = value.ToLower();
                value = textInfo.ToTitleCase(value).Replace(" ", string.Empty);
            }

            return value;
        }
    }
}
