/*
 * Turns the total usage text into a Total. Column names come from the first line and rows from the
 * lines between the first and last dashed lines; the table is null when either is missing.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.ServerUsage
{
    using GartaTro.WelleVex.AsupParser.Core.Subsections.ServerUsage;
    using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
    using System;
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class TotalParser : ParserBase<Total>
    {
        public TotalParser(string id, string ingest) : base(id, ingest) { }

        public override Total Parse()
        {
            DataTable table = null;

            // Column names are word runs joined by single spaces, so "Size GiB  Used GiB" yields
            // two names. Each regex stops after five seconds by throwing
            // RegexMatchTimeoutException.
            MatchCollection columnNameMatches = Regex.Matches(Regex.Match(ingest, @"\A.*", RegexOptions.None, TimeSpan.FromMilliseconds(5000)).Value, @"[\w*(\#]+\s?[\w%*)\#-.]+", RegexOptions.None, TimeSpan.FromMilliseconds(5000));

            if (columnNameMatches.Count != 0)
            {
                MatchCollection rowMatches = Regex.Matches(Regex.Match(ingest, @"(?ms)-{2,}$\n(.*)\n-{2,}", RegexOptions.None, TimeSpan.FromMilliseconds(5000)).Groups[1].Value, @"(?m)^(.+)$", RegexOptions.None, TimeSpan.FromMilliseconds(5000));

                table = BuildTotalTable(columnNameMatches, rowMatches);
            }

            return new Total() { Id = id, Body = ingest, Table = table };
        }

        private static DataTable BuildTotalTable(MatchCollection columnNameMatches, MatchCollection rowMatches)
        {
            if (rowMatches.Count == 0)
                return null;

            DataTable table = new DataTable();

            foreach (Match match in columnNameMatches)
                table.Columns.Add(match.ToString());

            foreach (Match rowLine in rowMatches)
            {
                // Cells split on gaps of two or more spaces. A row with more cells than columns
                // makes Rows.Add throw; a row with fewer leaves the last columns empty.
                var columns = Regex.Matches(rowLine.ToString(), @"[^\s]+(?:\s[^\s]+)*(?:\s)?", RegexOptions.None, TimeSpan.FromMilliseconds(5000))
                    .Cast<Match>()
                    .Select(x => x.Value.Strip())
                    .ToArray();

                table.Rows.Add(columns);
            }

            return table;
        }
    }
}
