/*
 * Reads DD Boost file-replication option output into either a one-line message or a table. Parse
 * asks ParseMessage first, sets a blank result to null, and only then runs ParseTable. ParseTable
 * checks for two dash rule lines, takes column names from the first line and rows from between the
 * rules, and passes both to BuildTable.
 */
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation
{
    public class DdboostFileReplicationOptionShowParser : ParserBase<DdboostFileReplicationOptionShow>
    {
        public DdboostFileReplicationOptionShowParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override DdboostFileReplicationOptionShow Parse()
        {
            var message = ParseMessage();
            DataTable dataTable = null;
            if (string.IsNullOrWhiteSpace(message))
            {
                message = null;
                dataTable = ParseTable();
            }         

            var ddboostOptionShow = new DdboostFileReplicationOptionShow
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
            // Only a single-line input matches, since . stops at line breaks; longer input gives
            // an empty string here.
            var message = Regex.Match(ingest, @"\A.+\Z").Value;
            
            return message;
        }

        private DataTable ParseTable()
        {
            DataTable dataTable = null;

            // This is only a presence test: the match must reach a second line that starts with
            // two or more dashes, so input with one rule gives no table. The matched text is not
            // used.
            var dataForTable = Regex.Match(ingest, @"(?ms)(?:.*?(?:^-{2,}?).*?$){2}").Value;

            if (!string.IsNullOrEmpty(dataForTable))
            {
                // One space joins two words into a single column name, while a wider gap splits
                // them. So "Last Update" is one column, and "Option  Value" gives the columns
                // "Option" and "Value".
                var columnsCollection = Regex.Matches(Regex.Match(ingest, @"\A.*").Value, @"[\w*(\#]+\s?[\w%*)\#-.]+");
                if (columnsCollection.Count != 0)
                {
                    // Greedy: rows run from the line after the first rule up to the last rule, so
                    // any rules in between become rows too.
                    var rowsForBuild = Regex.Matches(Regex.Match(ingest, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value, @"(?m)^(.+)$");
                    dataTable = BuildTable(columnsCollection, rowsForBuild);
                }
            }

            return dataTable;
        }

        private DataTable BuildTable(MatchCollection columnsMatches, MatchCollection rowMatches)
        {
            // Column names with no data rows give null rather than an empty table.
            if (rowMatches.Count == 0)
            {
                return null;
            }

            var dataTable = new DataTable();

            foreach (Match columnString in columnsMatches)
            {
                dataTable.Columns.Add(columnString.Value);
            }

            foreach (Match row in rowMatches)
            {
                // Cells are stripped here, as in the other parsers. A single space matched
                // after a word is removed from the cell value.
                var rowMatch = Regex.Matches(row.Value, @"([^\s]+\s?[^\s]*)").Cast<Match>()
                    .Select(x => x.Value.Trim()).ToArray();

                // Each cell holds at most two words, so a three-word value such as "a b c" becomes
                // the cells "a b" and "c" and shifts later values one column right.
                dataTable.Rows.Add(rowMatch);
            }

            return dataTable;
        }
    }
}
