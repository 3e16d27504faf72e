/*
 * Turns the active tier usage text into an ActiveTier. Its table is null when the first line gives
 * no column names or when no rows sit between the dashed dividers.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.ServerUsage
{
    using GartaTro.WelleVex.AsupParser.Core.Subsections.ServerUsage;
    using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class ActiveTierParser : ParserBase<ActiveTier>
    {
        public ActiveTierParser(string id, string ingest) : base(id, ingest) { }

        public override ActiveTier Parse()
        {
            DataTable table = null;

            // A single space joins words and a wider gap splits them, so the header "Resource
            // Size GiB   Used GiB" gives the columns "Resource", "Size GiB" and "Used GiB".
            MatchCollection columnNameMatches = Regex.Matches(Regex.Match(ingest, @"\A.*").Value, @"[\w*(\#]+\s?[\w%*)\#-.]+");

            if (columnNameMatches.Count != 0)
            {
                MatchCollection rowMatches = Regex.Matches(Regex.Match(ingest, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value, @"(?m)^(.+)$");

                table = BuildActiveTierTable(columnNameMatches, rowMatches);
            }

            return new ActiveTier() { Id = id, Body = ingest, Table = table };
        }

        private DataTable BuildActiveTierTable(MatchCollection columnNameMatches, MatchCollection rowMatches)
        {
            if (rowMatches.Count == 0)
                return null;

            DataTable table = new DataTable();

            foreach (Match match in columnNameMatches)
                table.Columns.Add(match.ToString());

            foreach (Match rowLine in rowMatches)
            {
                // Cells follow the same single-space rule: "/data: post-comp   10.5" gives "/data:
                // post-comp" and "10.5". Any trailing space a cell catches is passed through
                // Strip.
                var columns = Regex.Matches(rowLine.ToString(), @"[^\s]+(?:\s[^\s]+)*(?:\s)?")
                    .Cast<Match>()
                    .Select(x => x.Value.Strip())
                    .ToArray();

                table.Rows.Add(columns);
            }

            return table;
        }
    }
}
