namespace GartaTro.WelleVex.AsupParser.Parsers.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Returns trimmed version of string or null if it is empty or consists only white-space characters.
        /// </summary>
        /// <param name="value">the string</param>
        /// <returns>Stripped string or null</returns>
        public static string Strip(this string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value.Trim();
            }

            return null;
        }
    }
}
