/*
 * Reads the DD Boost options section as either a one-line message or a table of option rows. A
 * table is built only when the message is blank, and the message is then nulled. ParseTable takes
 * header tokens from the first line and row lines from between the first and last dashed rules.
 * BuildTable makes one column per token and one row per line.
 */
using GartaTro.WelleVex.AsupParser.Core;
using System.Data;
using System.Text.RegularExpressions;
using System.Linq;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation
{
    using DdboostInformation = GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation;

    public class DdboostOptionShowParser : ParserBase<DdboostInformation.DdboostOptionShow>
    {
        public DdboostOptionShowParser(string id, string ingest) : base(id, ingest) { }

        public override DdboostInformation.DdboostOptionShow Parse()
        {
            var message = ParseMessage();
            DataTable table = null;

            if (string.IsNullOrWhiteSpace(message))
            {
                message = null;
                table = ParseTable();
            }

            return new DdboostInformation.DdboostOptionShow
            {
                Id = this.id,
                Body = this.ingest,
                Message = message,
                Table = table
            };
        }

        private string ParseMessage()
        {
            // The dot does not cross newlines, so this matches only a single-line section. Any
            // multi-line body falls through to table parsing.
            var matches = Regex.Match(ingest, @"\A.+\Z");
            return matches.Value;
        }

        private DataTable ParseTable()
        {
            DataTable table = null;

            // No check for two dashed rules is made here. A missing rule just yields no rows, and
            // BuildTable then returns null.
            var columnsMatches = Regex.Matches(Regex.Match(ingest, @"\A.*").Value, @"[\w*(\#]+\s?[\w%*)\#-.]+");
            if (columnsMatches.Count != 0)
            {
                var rowMatches = Regex.Matches(Regex.Match(ingest, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value, @"(?m)^(.+)$");
                table = BuildTable(columnsMatches, rowMatches);
            }

            return table;
        }

        private DataTable BuildTable(MatchCollection columnsName, MatchCollection rowMatches)
        {
            if (rowMatches.Count == 0)
                return null;

            DataTable table = new DataTable();
            foreach (Match element in columnsName)
            {
                table.Columns.Add(element.ToString());
            }
            foreach (Match rowMatch in rowMatches)
            {
                var rowValues = (Regex.Matches(rowMatch.Value, @"[^\s]+(?:\s[^\s]+)*(?:\s)?")
                    .Cast<Match>().Select(x => x.Value.Trim())).ToArray();
                table.Rows.Add(rowValues);
            }
            return table;
        }
    }
}
