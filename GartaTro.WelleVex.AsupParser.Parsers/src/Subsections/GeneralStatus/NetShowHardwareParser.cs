/*
 * Builds a table from a fixed-width listing. Column names come from the first line, and each row
 * comes from a line between two dashed separator lines. When no column names are found, or there
 * are no rows, Table is null.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus
{
    public class NetShowHardwareParser : ParserBase<NetShowHardware>
    {
        public NetShowHardwareParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override NetShowHardware Parse()
        {
            var table = default(System.Data.DataTable);

            // \A.* reads only the first line, because . stops at a newline.
            var columnNamesFirstLineMatches = new Regex(@"\A.*").Match(ingest);
            // Words split by a single space stay one column name, and a gap of two or more spaces
            // starts a new one. Each name needs at least two characters.
            var columnNamesMatches = new Regex(@"[\w*(\#]+\s?[\w%*)\#-.]+").Matches(columnNamesFirstLineMatches.Value);

            if (columnNamesMatches.Count != 0)
            {
                // Greedy (?s) takes everything between the first line that ends in dashes and the
                // last later line that begins with dashes. Each non-empty line in between is one
                // row.
                var rowMatchesBody = new Regex(@"(?ms)-{2,}$\n(.*)\n-{2,}").Match(ingest).Groups[1].Value;
                var rowMatches = new Regex(@"(?m)^(.+)$").Matches(rowMatchesBody);
                table = BuildTable(columnNamesMatches, rowMatches);
            }

            return new NetShowHardware()
            {
                Id = id,
                Body = ingest,
                Table = table
            };
        }

        private DataTable BuildTable(MatchCollection columnsName, MatchCollection rowMatches)
        {
            if (rowMatches.Count == 0) { return null; }

            var dataTable = new DataTable();
            foreach (var columnName in columnsName)
            {
                dataTable.Columns.Add(columnName.ToString());
            }
            foreach (Match rowMatch in rowMatches)
            {
                // Cells are split on runs of two or more whitespace characters, so a value like
                // "up 10G" with one space stays whole. Empty pieces are dropped, so cells shift
                // left when a column is blank.
                var cellValues = Regex.Split(rowMatch.Value, @"\s{2,}", RegexOptions.None, TimeSpan.FromSeconds(2))
                    .Select(x => x.Strip())
                    .Where(x => !String.IsNullOrEmpty(x))
                    .ToArray();
                // If a row has more cells than there are columns, DataTable throws. If it has
                // fewer, the trailing columns get no value.
                dataTable.Rows.Add(cellValues);
            }

            return dataTable;
        }
    }
}
