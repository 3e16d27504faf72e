/*
 * Reads DD Boost option output into either a one-line message or a table. Parse nulls a blank
 * message and only then calls ParseTable. ParseTable takes column names from the first line and
 * rows from between the first and last dash rules, and BuildTable splits each row into cells
 * matched to columns by position.
 */
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation
{
    public class DdboostOptionShowParser : ParserBase<DdboostOptionShow>
    {
        public DdboostOptionShowParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override DdboostOptionShow Parse()
        {
            var message = ParseMessage();
            DataTable dataTable = null;
            if (string.IsNullOrWhiteSpace(message))
            {
                message = null;
                dataTable = ParseTable();
            }         

            var ddboostOptionShow = new DdboostOptionShow
            {
                Id = id,
                Body = ingest,
                Message = message,
                Table = dataTable
            };

            return ddboostOptionShow;
        }

        private string ParseMessage()
        {
            // Only a single-line input matches, because . stops at line breaks; any longer input
            // gives an empty string.
            var message = Regex.Match(ingest, @"\A.+\Z").Value;
            
            return message;
        }

        private DataTable ParseTable()
        {
            DataTable dataTable = null;
            // No rule check comes first, so any first line with a two-character word yields
            // columns. The table still ends up null when no pair of rules encloses rows.
            var columnsCollection = Regex.Matches(Regex.Match(ingest, @"\A.*").Value, @"[\w*(\#]+\s?[\w%*)\#-.]+");
            if (columnsCollection.Count != 0)
            {
                // Greedy: everything from the line after the first rule to the last rule is taken,
                // one row per non-empty line.
                var rowsForBuild = Regex.Matches(Regex.Match(ingest, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value, @"(?m)^(.+)$");
                dataTable = BuildTable(columnsCollection, rowsForBuild);
            }

            return dataTable;
        }

        private DataTable BuildTable(MatchCollection columnsName, MatchCollection rowMatches)
        {
            // Headers without rows give null rather than an empty table.
            if (rowMatches.Count == 0)
            {
                return null;
            }

            var dataTable = new DataTable();
            foreach (var name in columnsName)
            {
                dataTable.Columns.Add(name.ToString());
            }

            foreach (Match match in rowMatches)
            {
                 // Cell values are trimmed, so a single trailing space is not kept.
                 var rowValue = Regex.Matches(match.Value, @"([^\s]+\s?[^\s]*)").Cast<Match>()
                    .Select(x => x.Value.Trim()).ToArray();

                dataTable.Rows.Add(rowValue);
            }

            return dataTable;
        }
    }
}
