/*
 * Splits a cleaning-configuration block into a throttle line and the schedule text that follows
 * it.
 */
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStatistics
{
    public class FilesystemCleaningConfigurationParser : ParserBase<FilesystemCleaningConfiguration>
    {
        public FilesystemCleaningConfigurationParser(string id, string ingest) : base(id, ingest) { }

        public override FilesystemCleaningConfiguration Parse()
        {
            // Group 1 is the first line's text from a digit onward, trailing newline included. The
            // inline (?s) lets group 2 span all later lines up to the last non-whitespace
            // character. If there is no digit, both fields are empty.
            Match configMatch = Regex.Match(Ingest, @"([\d]+.*\n)(?s)(.*[^\s])?");           

            return new FilesystemCleaningConfiguration
            {
                Id = Id,
                Body = Ingest,
                ThrottlePercentage = configMatch.Groups[1].Value,
                FileSystemCleaningSchedule = configMatch.Groups[2].Value,
            };
        }
    }
}
