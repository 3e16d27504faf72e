/*
 * Splits the cloud tier section into cleaning configuration, data movement configuration and the
 * cloud unit list, each passed to its own parser. All three extractors share one shape: the
 * heading is captured, a skip runs past the heading line, and the body runs to the first blank
 * line. Each search covers the whole ingest independently, so the order in Parse does not matter.
 * Each throws RegexMatchTimeoutException after five seconds.
 */
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.CloudTierInformation;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.CloudTierInformation;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class CloudTierInformationParser :
        ParserBase<CloudTierInformation>
    {
        public CloudTierInformationParser(string id, string ingest)
            : base(id, ingest) { }

        public override CloudTierInformation Parse()
        {
            var cloudCleaningConfiguration = ParseCloudCleaningConfiguration();
            var cloudDataMovementConfiguration = ParseCloudDataMovementConfiguration();
            var cloudUnitList = ParseCloudUnitList();

            return new CloudTierInformation
            {
                Id = id,
                Body = ingest,
                CloudCleaningConfiguration = cloudCleaningConfiguration,
                CloudDataMovementConfiguration = cloudDataMovementConfiguration,
                CloudUnitList = cloudUnitList
            };
        }


        private CloudCleaningConfiguration ParseCloudCleaningConfiguration()
        {
            // The skip (?:.+?\n) needs at least one character before a newline. When the heading
            // ends its line, the skip's first character is that line break, and it then consumes
            // the whole next line, such as an underline, as well.
            const string bodyPattern = @"(?s)(Cloud Cleaning Configuration)(?:.+?\n)(.+?)\n{2}";
            var bodyMatch = Regex.Match(ingest, bodyPattern, RegexOptions.None, System.TimeSpan.FromMilliseconds(5000)); //timeout 5 seconds
            var id = bodyMatch.Groups[1].Value.Trim();
            var body = bodyMatch.Groups[2].Value;
            return new CloudCleaningConfigurationParser(id, body).Parse();
        }

        private CloudDataMovementConfiguration ParseCloudDataMovementConfiguration()
        {
            const string bodyPattern = @"(?s)(Cloud Data-Movement Configuration)(?:.+?\n)(.+?)\n{2}";
            var bodyMatch = Regex.Match(ingest, bodyPattern, RegexOptions.None, System.TimeSpan.FromMilliseconds(5000)); //timeout 5 seconds
            var id = bodyMatch.Groups[1].Value.Trim();
            var body = bodyMatch.Groups[2].Value;
            return new CloudDataMovementConfigurationParser(id, body).Parse();
        }

        private CloudUnitList ParseCloudUnitList()
        {
            // When the heading is not found, id and body are empty strings and CloudUnitListParser
            // still runs on them.
            const string bodyPattern = @"(?s)(Cloud Unit List)(?:.+?\n)(.+?)\n{2}";
            var bodyMatch = Regex.Match(ingest, bodyPattern, RegexOptions.None, System.TimeSpan.FromMilliseconds(5000)); //timeout 5 seconds
            var id = bodyMatch.Groups[1].Value.Trim();
            var body = bodyMatch.Groups[2].Value;
            return new CloudUnitListParser(id, body).Parse();
        }
    }
}
