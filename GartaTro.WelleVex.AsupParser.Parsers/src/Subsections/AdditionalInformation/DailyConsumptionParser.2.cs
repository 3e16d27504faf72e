/*
 * Reads the daily consumption block either as a notice or as a whitespace-separated table. A
 * "calling " line becomes Message and suppresses the table; Message is an empty string when no
 * such line exists. Otherwise column names come from the line after the first line holding a dash
 * run, and rows come from a later block. Table stays null when there are no column names or no
 * rows.
 */
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Subsections.AdditionalInformation;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.AdditionalInformation
{
    public class DailyConsumptionParser : ParserBase<DailyConsumption>
    {
        public DailyConsumptionParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override DailyConsumption Parse()
        {
            var messageMatch = Regex.Match(ingest, @"calling .*");
            DataTable table = null;

            if (string.IsNullOrEmpty(messageMatch.Value))
            {
                // A column name is a run of word characters, *, ( and #, so any other character, a
                // space included, splits a header into separate names.
                var columnNamesMatches = Regex.Matches(Regex.Match(ingest, @"-{2,}.*\n(.*)")
                    .Groups[1].Value, @"[\w*(\#]+");

                if (columnNamesMatches.Count != 0)
                {
                    // The greedy .+ moves the row start past the last line ending in dashes that
                    // still has a blank line after it. Rows run up to that blank line, and each
                    // non-empty line becomes one row.
                    var tableRowsMatches = Regex.Matches(Regex.Match(ingest, @"(?ms)-{2,}\n.+-{2,}$\n(.*?)\n\n")
                        .Groups[1].Value, @"(?m)^(.+)$");

                    table = BuildTable(columnNamesMatches, tableRowsMatches);
                }
            }

            var section = new DailyConsumption
            {
                Id = id,
                Body = ingest,
                Message = messageMatch.Value,
                Table = table
            };

            return section;
        }

        private DataTable BuildTable(MatchCollection columnsName, MatchCollection rowMatches)
        {
            if (rowMatches.Count == 0)
            {
                return null;
            }
            
            
            var table = new DataTable();

            foreach (Match m in columnsName)
            {
                table.Columns.Add(m.ToString());
            }
            
            foreach (Match match in rowMatches)
            {
                // Cells split on every whitespace run. Words past the last column are joined into
                // it, so a value that contains a space shifts the cells after it.
                var cells = Regex.Matches(match.Value, @"([^\s]+)")
                    .Cast<Match>()
                    .Select(x => x.Value.Strip())
                    .ToArray();
                // With 3 columns, the cells a, b, c, d become a, b and "c d". A row with fewer
                // cells than columns leaves the remaining columns at their default value.
                if (cells.Length > table.Columns.Count)
                {
                    cells = cells.Take(table.Columns.Count - 1)
                        .Concat(new[] { string.Join(" ", cells.Skip(table.Columns.Count - 1)) }).ToArray();
                }
            
                table.Rows.Add(cells);
            }
            
            return table;
        }
    }
}
