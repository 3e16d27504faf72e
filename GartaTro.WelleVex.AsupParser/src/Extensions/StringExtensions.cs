/*
 * Builds a type or property name from a section Id: lowercase, title-case with the current
 * culture, remove spaces. For example, "GENERAL INFO" becomes "GeneralInfo"; null passes through
 * unchanged.
 */
using System.Globalization;

namespace GartaTro.WelleVex.AsupParser.Extensions
{
    public static class StringExtensions
    {
        public static string ToPascalCase(this string value)
        {
            if(value != null)
            {
                TextInfo textInfo = CultureInfo.CurrentCulture.TextInfo;
                value = value.ToLower();
                value = textInfo.ToTitleCase(value).Replace(" ", string.Empty);
            }
            return value;
        }
    }
}
