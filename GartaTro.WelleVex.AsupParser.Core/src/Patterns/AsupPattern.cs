/*
 * Holds the regex sources for splitting the raw text into a header and sections, and for detecting
 * the version, the line ending and a truncation marker.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns
{
    public static class AsupPattern
    {
        /// <summary>
        /// Lazily matches everything up to the first run of two or more newlines.
        /// </summary>
        public const string Header = @"(?s).*?(?=\n{2,})";
        /// <summary>
        /// Group 1 is the title between bars of ten equals signs, and group 2 is the body up to the
        /// next bar or the end of input.
        /// </summary>
        public const string Section = @"={10}(.+)={10}\n([\s\S]+?)(?=={10}|\z)";
        public const string RawVersion = @"(8\.7|8\.6|8\.5|8\.4|8\.3|8\.1|8\.0|7\.13|7\.12|7\.11|7\.10|7\.9|7\.8|7\.7|7\.6|7\.5|7\.4|7\.3|7\.2|7\.1|7\.0)";
        /// <summary>
        /// Same list as RawVersion but requires a whitespace character before the number.
        /// </summary>
        public const string Version = @"\s(8\.7|8\.6|8\.5|8\.4|8\.3|8\.1|8\.0|7\.13|7\.12|7\.11|7\.10|7\.9|7\.8|7\.7|7\.6|7\.5|7\.4|7\.3|7\.2|7\.1|7\.0)";
        /// <summary>
        /// Group 1 captures the first line ending, taking CRLF over a lone LF.
        /// </summary>
        public const string LineEnding = @"^(?:.*?)(\r\n|\n)";
        public const string Truncation = @"\[TRUNCATED\]";
    }
}
