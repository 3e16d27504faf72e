/*
 * Splits a filesystem cleaning configuration into a throttle line and a schedule text, using one
 * regular expression.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStatistics
{
    using System.Text.RegularExpressions;
    using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics;

    /// <summary>
    /// Parser of sub-section filesystem cleaning configuration
    /// </summary>
    /// <seealso cref="GartaTro.WelleVex.AsupParser.Parsers.ParserBase{FilesystemCleaningConfiguration}" />
    public class FilesystemCleaningConfigurationParser : ParserBase<FilesystemCleaningConfiguration>
    {
        /// <inheritdoc />
        public FilesystemCleaningConfigurationParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <inheritdoc />
        public override FilesystemCleaningConfiguration Parse()
        {
            // Group 1 runs from the first digit to the end of its line, newline included. After
            // the inline (?s), group 2 takes the rest of the text up to its last non-whitespace
            // character. With no digit followed by a line break, both groups are empty.
            Match throttlePercentageMatch = Regex.Match(this.ingest, @"([\d]+.*\n)(?s)(.*[^\s])?");

            return new FilesystemCleaningConfiguration
            {
                Id = this.id,
                Body = this.ingest,
                ThrottlePercentage = throttlePercentageMatch.Groups[1].Value,
                FileSystemCleaningSchedule = throttlePercentageMatch.Groups[2].Value
            };
        }
    }
}
