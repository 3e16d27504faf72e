/*
 * Returns the string with only its first character lowercased by invariant culture rules; null and
 * empty input come back unchanged.
 */
using System;
using System.Globalization;

namespace GartaTro.Cloud.Aws.Collector.Utilities
{
    public static class StringExtensions
    {
        public static string ToLowerFirst(this string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }
            char first = Char.ToLower(value[0], CultureInfo.InvariantCulture);
            if (value.Length == 1)
            {
                return first.ToString();
            }
            // For example, "EC2" becomes "eC2"; the rest of the string is kept as is.
            return first.ToString() + value.Substring(1);
        }
    }
}
