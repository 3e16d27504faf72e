/*
 * Turns the cloud tier usage text into a CloudTier. It uses the same header and divider layout as
 * the active tier, and Table is null when no columns or no rows are found.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.ServerUsage
{
    using GartaTro.WelleVex.AsupParser.Core.Subsections.ServerUsage;
    using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class CloudTierParser : ParserBase<CloudTier>
    {
        public CloudTierParser(string id, string ingest) : base(id, ingest) { }

        public override CloudTier Parse()
        {
            DataTable table = null;

            MatchCollection columnNameMatches = Regex.Matches(Regex.Match(ingest, @"\A.*").Value, @"[\w*(\#]+\s?[\w%*)\#-.]+");

            if (columnNameMatches.Count != 0)
            {
                // Rows are the non-empty lines between the first line ending in dashes and the
                // last line beginning with them.
                MatchCollection rowMatches = Regex.Matches(Regex.Match(ingest, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value, @"(?m)^(.+)$");

                table = BuildCloudTierTable(columnNameMatches, rowMatches);
            }

            return new CloudTier() { Id = id, Body = ingest, Table = table };
        }

        private DataTable BuildCloudTierTable(MatchCollection columnNameMatches, MatchCollection rowMatches)
        {
            if (rowMatches.Count == 0)
                return null;

            DataTable table = new DataTable();

            foreach (Match match in columnNameMatches)
                table.Columns.Add(match.ToString());

            foreach (Match rowLine in rowMatches)
            {
                // Unlike the active tier, a cell here holds at most two words and cannot end in
                // "*". So "Cloud Tier Unit" splits into "Cloud Tier" and "Unit", and "abc*" yields
                // "abc" with the star dropped.
                var columns = Regex.Matches(rowLine.ToString(), @"((?:\S+\s?)?[^\s\*]+)")
                    .Cast<Match>()
                    .Select(x => x.Value.Strip())
                    .ToArray();

                table.Rows.Add(columns);
            }

            return table;
        }
    }
}
