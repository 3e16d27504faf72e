/*
 * Builds one small table per cloud unit by combining two other sections. Unit names come from the
 * "CLOUD TIER <name>:" headings in the file distribution text, each followed by six indented
 * dashed lines. Each name is then looked up in the server usage text, and the block after it, up
 * to the first blank line, is read as a header, dividers and rows. Both texts are static members
 * read when Parse runs, so they must be set first; if either is null, Tables stays null.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.ServerUsage
{
    using GartaTro.WelleVex.AsupParser.Core.Subsections.ServerUsage;
    using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;
    using static GartaTro.WelleVex.AsupParser.Parsers.Sections.ServerUsageParser;
    using static GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStatistics.FileDistributionParser;

    public class CloudTierUnitWiseSpaceUsageParser : ParserBase<CloudTierUnitWiseSpaceUsage>
    {
        public CloudTierUnitWiseSpaceUsageParser(string id, string ingest) : base(id, ingest) { }

        public override CloudTierUnitWiseSpaceUsage Parse()
        {
            Dictionary<string, DataTable> tables = null;

            if (FileDistributionBody != null && ServerUsageBody != null)
            {
                // Every regex in this class has a five-second limit; past it, .NET throws
                // RegexMatchTimeoutException instead of returning.
                var matches = Regex.Matches(FileDistributionBody, @"(?ms)CLOUD TIER (.+?):\n((?:.*?(?:^\s+-{2,}).*?$){6})", RegexOptions.None, TimeSpan.FromMilliseconds(5000));
                foreach (Match match in matches)
                {
                    // For the heading "CLOUD TIER u1:" this becomes "(?s)(u1)\n(.*?)(?=\n{2})".
                    // Group 2 is then everything after the first "u1" that ends a line, up to the
                    // next blank line.
                    string searchPattern = @"(?s)(" + match.Groups[1].Value + ")\n(.*?)(?=\n{2})";

                    var segment = Regex.Match(ServerUsageBody, searchPattern, RegexOptions.None, TimeSpan.FromMilliseconds(5000)).Groups[2].Value;
                    MatchCollection columnNameMatches = Regex.Matches(Regex.Match(segment, @"\A.*", RegexOptions.None, TimeSpan.FromMilliseconds(5000)).Value, @"[\w*(\#]+\s?[\w%*)\#-.]+", RegexOptions.None, TimeSpan.FromMilliseconds(5000));

                    DataTable table = null;

                    if (columnNameMatches.Count != 0)
                    {
                        MatchCollection rowMatches = Regex.Matches(Regex.Match(segment, @"(?ms)-{2,}$\n(.*)\n-{2,}", RegexOptions.None, TimeSpan.FromMilliseconds(5000)).Groups[1].Value, @"(?m)^(.+)$", RegexOptions.None, TimeSpan.FromMilliseconds(5000));

                        table = BuildCloudTierUnitWiseSpaceUsageTable(columnNameMatches, rowMatches);

                        // The dictionary is created only once a unit has column names. A unit with
                        // names but no rows is still added, with a null table.
                        if (tables == null)
                            tables = new Dictionary<string, DataTable>();

                        tables.Add(match.Groups[1].Value, table);
                    }
                }
            }

            return new CloudTierUnitWiseSpaceUsage() { Id = id, Body = ingest, Tables = tables };
        }

        private DataTable BuildCloudTierUnitWiseSpaceUsageTable(MatchCollection columnNameMatches, MatchCollection rowMatches)
        {
            if (rowMatches.Count == 0)
                return null;

            DataTable table = new DataTable();

            foreach (Match match in columnNameMatches)
                table.Columns.Add(match.ToString());

            // Only the first two rows between the dividers are kept; any later lines are ignored.
            for (int index = 0; index < 2 && index < rowMatches.Count; index++)
            {
                var columns = Regex.Matches(rowMatches[index].ToString(), @"[^\s]+(?:\s[^\s]+)*(?:\s)?", RegexOptions.None, TimeSpan.FromMilliseconds(5000))
                    .Cast<Match>()
                    .Select(x => x.Value.Strip())
                    .ToArray();

                table.Rows.Add(columns);
            }

            return table;
        }
    }
}
