/*
 * Extracts the kernel IP routing table from route output into a DataTable with one column per
 * header word. Parse isolates the text between "Kernel IP routing table" and "Routing rules" and
 * splits off its first line as the header. BuildMainTable then turns each following line into a
 * row.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedNetworkLayer;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using System.Linq;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedNetworkLayer
{
    public class NetRouteShowTablesParser : ParserBase<NetRouteShowTables>
    {
        public NetRouteShowTablesParser(string id, string ingest) : base(id, ingest) { }

        public override NetRouteShowTables Parse()
        {

            DataTable routingDataTable = null;

            // Group 1 of the outer match is the body of the routing table. If "Routing rules" does
            // not follow two whitespace characters, the match fails and Table stays null.
            var routingTableMatch = Regex.Match(Regex.Match(Ingest, @"(?s)(?:Kernel\sIP\srouting\stable\n)(.+?)(?:\s{2,}Routing\srules)").Groups[1].Value, @"(?s)(\A.*?)\n(.*)");

            // Column names contain no spaces and need at least two characters.
            MatchCollection columnNames = Regex.Matches(routingTableMatch.Groups[1].Value, @"[\w*(\#][\w%*)\#-]+");

            if (columnNames.Count != 0)
            {
                MatchCollection rows = Regex.Matches(routingTableMatch.Groups[2].Value, @"(?m)^(.+)$");
                routingDataTable = this.BuildMainTable(columnNames, rows);
            }

            return new NetRouteShowTables
            {
                Id = Id,
                Body = Ingest,
                Table = routingDataTable
            };
        }

        private DataTable BuildMainTable(MatchCollection columnsName, MatchCollection rowMatches)
        {
            DataTable mainDataTable = new DataTable();

            foreach (Match item in columnsName)
            {
                mainDataTable.Columns.Add(item.ToString());
            }

            foreach (var item in rowMatches)
            {
                var value = ((Match)item).Value;
                MatchCollection cellMatches = Regex.Matches(value, @"([^\s][^\s]*)");
                // Cells are split on any whitespace and cut to the column count. With no rows, the
                // table has only its columns.
                var toInsert = cellMatches.Cast<Match>().Select(x => x.Value.Strip()).Take(columnsName.Count).ToArray();

                mainDataTable.Rows.Add(toInsert);
            }

            return mainDataTable;
        }
    }
}
