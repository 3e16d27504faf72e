/*
 * Reads the file-replication options section either as a one-line message or as a table whose rows
 * sit between dashed rules. A table is built only when the message is blank, and Message is then
 * set to null. ParseTable collects header tokens and row lines, and BuildTable turns them into a
 * DataTable.
 */
using GartaTro.WelleVex.AsupParser.Core;
using System.Data;
using System.Text.RegularExpressions;
using System.Linq;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation
{
    using DdboostInformation = GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation;

    public class DdboostFileReplicationOptionShowParser : ParserBase<DdboostInformation.DdboostFileReplicationOptionShow>
    {
        public DdboostFileReplicationOptionShowParser(string id, string ingest) : base(id, ingest) { }

        public override DdboostInformation.DdboostFileReplicationOptionShow Parse()
        {
            string message = ParseMessage();
            DataTable table = null;

            if (string.IsNullOrWhiteSpace(message))
            {
                message = null;
                table = ParseTable();
            }

            return new DdboostInformation.DdboostFileReplicationOptionShow
            {
                Id = this.id,
                Body = this.ingest,
                Message = message,
                Table = table
            };
        }

        private string ParseMessage()
        {
            var matches = Regex.Match(ingest, @"\A.+\Z");
            return matches.Value;
        }

        private DataTable ParseTable()
        {
            DataTable table = null;

            // Table parsing starts only when two lines beginning with at least two dashes exist.
            if (!string.IsNullOrEmpty(Regex.Match(ingest, @"(?ms)(?:.*?(?:^-{2,}?).*?$){2}").Value))
            {
                // Headers come from the first line. A token has two or more characters and may
                // hold one inner space, so 'Last Sync' stays one column, while words split by two
                // spaces become separate columns.
                var columnsMatches = Regex.Matches(Regex.Match(ingest, @"\A.*").Value, @"[\w*(\#]+\s?[\w%*)\#-.]+");

                if (columnsMatches.Count == 0)
                {
                    return table;
                }
                // The capture is greedy, so rows are all non-empty lines between the first rule
                // that ends its line and the last rule.
                var rowMatches = Regex.Matches(Regex.Match(ingest, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value, @"(?m)^(.+)$");

                table = BuildTable(columnsMatches, rowMatches);
            }
            return table;
        }

        private DataTable BuildTable(MatchCollection columnsMatches, MatchCollection rowMatches)
        {
            if (rowMatches.Count == 0)
                return null;

            DataTable table = new DataTable();
            foreach (Match element in columnsMatches)
            {
                table.Columns.Add(element.Value);
            }
            foreach (Match rowMatch in rowMatches)
            {
                // Cells are words joined by single spaces and are split at two or more spaces. The
                // trailing space a cell catches is trimmed, so 'on   yes' yields 'on' and 'yes'.
                // Rows.Add throws when a row has more cells than columns.
                var rowValues = (Regex.Matches(rowMatch.Value, @"[^\s]+(?:\s[^\s]+)*(?:\s)?").Cast<Match>().Select(r => r.Value.Trim())).ToArray();
                table.Rows.Add(rowValues);
            }
            return table;
        }
    }
}
