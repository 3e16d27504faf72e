/*
 * Turns a hardware listing into a DataTable, with column names from its first line and rows from
 * between dash lines.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus
{
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;
    using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;
    using GartaTro.WelleVex.AsupParser.Parsers.Extensions;

    /// <summary>
    /// Parser of sub-section net show hardware
    /// </summary>
    /// <seealso cref="GartaTro.WelleVex.AsupParser.Parsers.ParserBase{NetShowHardware}" />
    public class NetShowHardwareParser : ParserBase<NetShowHardware>
    {
        /// <inheritdoc />
        public NetShowHardwareParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <inheritdoc />
        public override NetShowHardware Parse()
        {
            DataTable table = null;
            // Header names are at least two characters long and may contain one inner space. A
            // first line with no such names leaves Table null.
            MatchCollection columnsMatches = Regex.Matches(Regex.Match(this.ingest, @"\A.*").Value, @"[\w*(\#]+\s?[\w%*)\#-.]+");
            if (columnsMatches.Count != 0)
            {
                // The row text lies between the first line ending in dashes and the last later
                // dash run. Each non-empty line is one row.
                MatchCollection rowsMatches = Regex.Matches(Regex.Match(this.ingest, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value, @"(?m)^(.+)$");
                table = this.BuildTable(columnsMatches, rowsMatches);
            }
            return new NetShowHardware { Id = this.id, Body = this.ingest, Table = table };
        }

        private DataTable BuildTable(MatchCollection columnsName, MatchCollection rowMatches)
        {
            if (rowMatches.Count == 0)
            {
                return null;
            }

            DataTable table = new DataTable();

            foreach (Match columnName in columnsName)
            {
                table.Columns.Add(columnName.ToString());
            }

            foreach (Match rowItem in rowMatches)
            {
                // Runs of two or more spaces separate cells, and a cell holds at most two words.
                // For example, 'x  up  10 Gb' gives 'x ', 'up ' and '10 Gb' before Strip.
                string[] rows = Regex.Matches(rowItem.Value, @"([^\s]+\s?[^\s]*)").Cast<Match>().Select(x => x.Value.Strip()).ToArray();
                table.Rows.Add(rows);
            }

            return table;
        }
    }
}
