/*
 * Parses the interface-group configuration as either a one-line message or up to two
 * whitespace-aligned tables. A single non-blank line is kept as Message, and no tables are built.
 * Otherwise the text is cut into blocks, each ending at its second dashed line. The first block
 * becomes ConfigTable, and only when exactly three blocks are found does the second become
 * InterfacesTable. Both tables use the first line as column names and the lines between the dashed
 * rules as rows.
 */
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation
{
    public class IfgroupShowConfigParser : ParserBase<IfgroupShowConfig>
    {
        public IfgroupShowConfigParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override IfgroupShowConfig Parse()
        {
            var message = ParseMessage();
            DataTable configTable = null;
            DataTable interfacesTabel = null;
            
            if (string.IsNullOrWhiteSpace(message))
            {
                message = null;
                // Each match spans the text up to a dashed line, then the text up to a second
                // dashed line, then any newlines that follow.
                const string commonTableSectionPattern = @"(?ms)((?:.+?(?:^-{2,}).+?$){2})\n*";
                var tablesMatches = Regex.Matches(ingest, commonTableSectionPattern);

                if (tablesMatches.Count != 0)
                {
                    configTable = ParseTable(tablesMatches[0].Groups[1].Value);
                }

                if (tablesMatches.Count == 3)
                {
                    interfacesTabel = ParseTable(tablesMatches[1].Groups[1].Value);
                }
            }

            var section = new IfgroupShowConfig
            {
                Id = id,
                Body = ingest,
                Message = message,
                ConfigTable = configTable,
                InterfacesTable = interfacesTabel
            };

            return section;
        }

        private string ParseMessage()
        {
            return Regex.Match(ingest, @"\A.+\Z").Value;
        }

        private DataTable ParseTable(string tableText)
        {
            // Column names come from the first line only, and a name may hold one single space. So
            // "Group Name   Status" yields "Group Name" and "Status", and a one-character name is
            // not matched.
            var columnNamesMatches = Regex.Matches(Regex.Match(tableText, @"\A.*").Value, @"[\w*(\#]+\s?[\w%*)\#-.]+");
            var tableRowsMatches = Regex.Matches(Regex.Match(tableText, @"(?ms)-{2,}$\n(.*)\n-{2,}")
                .Groups[1].Value, @"(?m)^(.+)$");

            var table = BuildTable(columnNamesMatches, tableRowsMatches);
            return table;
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
                // A cell may absorb one space and the word after it, so "a  b c" yields "a" and "b
                // c". A row with more cells than columns makes Rows.Add throw; one with fewer
                // leaves the rest at their default.
                var cells = Regex.Matches(match.Value, @"([^\s]+\s?[^\s]*)")
                    .Cast<Match>()
                    .Select(x => x.Value.Trim())
                    .ToArray();
            
                table.Rows.Add(cells);
            }
            
            return table;
        }
    }
}
