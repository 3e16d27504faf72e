/*
 * Pulls the kernel IP routing table out of net route output into a DataTable. Parse isolates the
 * lines between the "Kernel IP routing table" heading and "Routing rules", and splits off the
 * first line as headers. The remaining lines go to BuildMainTable, which splits them on
 * whitespace.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedNetworkLayer;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedNetworkLayer
{
    public class NetRouteShowTablesParser : ParserBase<NetRouteShowTables>
    {
        public NetRouteShowTablesParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override NetRouteShowTables Parse()
        {
            DataTable table = null;

            // The section ends at the run of two or more whitespace characters before "Routing
            // rules". In the inner match, group 1 is the header line and group 2 is all lines
            // after it.
            var main = Regex.Match(Regex.Match(ingest, @"(?s)(?:Kernel\sIP\srouting\stable\n)(.+?)(?:\s{2,}Routing\srules)").Groups[1].Value, @"(?s)(\A.*?)\n(.*)");
            // Header names cannot contain spaces, so each whitespace-separated word of two or more
            // characters is one column.
            var columnsNameCollection = Regex.Matches(main.Groups[1].Value, @"[\w*(\#][\w%*)\#-]+");

            if (columnsNameCollection.Count != 0)
            {
                var rowsForBuild = Regex.Matches(main.Groups[2].Value, @"(?m)^(.+)$");

                table = BuildMainTable(columnsNameCollection, rowsForBuild);
            }

            var netRouteShowTables = new NetRouteShowTables
            {
                Id = id,
                Body = ingest,
                Table = table
            };

            return netRouteShowTables;
        }

        private DataTable BuildMainTable(MatchCollection columnsName, MatchCollection rowMatches)
        {
            // There is no empty-rows check, so headers with no rows give an empty table, not null.
            var dataTable = new DataTable();

            foreach (Match name in columnsName)
            {
                dataTable.Columns.Add(name.ToString());
            }

            foreach (Match match in rowMatches)
            {
                var collection = Regex.Matches(match.Value, @"([^\s][^\s]*)").Cast<Match>();

                // Cells are single words. Words beyond the column count are dropped, and a short
                // row leaves its last columns at their default.
                var rowValue = collection.Select(x => x.Value.Strip()).Take(columnsName.Count).ToArray();

                dataTable.Rows.Add(rowValue);
            }

            return dataTable;
        }
    }
}
