/*
 * Reads a group listing either as a short message or as a DataTable. Parse treats a short text as
 * the message. Otherwise it takes column names from the first line and row lines from between dash
 * lines, and BuildTable splits each row into cells.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStatistics
{
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;
    using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics;
    using GartaTro.WelleVex.AsupParser.Parsers.Extensions;

    /// <summary>
    /// Parser of sub-section SCSI target group show list
    /// </summary>
    /// <seealso cref="GartaTro.WelleVex.AsupParser.Parsers.ParserBase{ScsitargetGroupShowList}" />
    public class ScsitargetGroupShowListParser : ParserBase<ScsitargetGroupShowList>
    {
        /// <inheritdoc />
        public ScsitargetGroupShowListParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <inheritdoc />
        public override ScsitargetGroupShowList Parse()
        {
            DataTable table = null;
            // Matches only a single line, or two lines where the second ends in a newline. Any
            // longer text gives an empty message and goes on to table parsing.
            string message = Regex.Match(this.ingest, @"\A.*(?:\n.*\n)?\Z").Value.Strip();
            if (string.IsNullOrEmpty(message))
            {
                // A header name is at least two characters long and may hold one inner space, so
                // 'Group Name' stays one name. Names are separated by two or more spaces.
                MatchCollection columnsMatches = Regex.Matches(Regex.Match(this.ingest, @"\A.*").Value, @"[\w*(\#]+\s?[\w%*)\#-.]+");
                if (columnsMatches.Count != 0)
                {
                    // The row text lies between the first line ending in dashes and the last later
                    // dash run. Empty lines are skipped.
                    MatchCollection rowsMatches = Regex.Matches(Regex.Match(this.ingest, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value, @"(?m)^(.+)$");
                    table = this.BuildTable(columnsMatches, rowsMatches);
                }
            }

            return new ScsitargetGroupShowList
            {
                Id = this.id,
                Body = this.ingest,
                Message = message,
                Table = table
            };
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
                // A cell keeps at most two words joined by one space, so 'a b c' gives 'a b' and
                // 'c'.
                string[] rows = Regex.Matches(rowItem.Value, @"([^\s]+\s?[^\s]*)").Cast<Match>().Select(x => x.Value.Strip()).ToArray();
                table.Rows.Add(rows);
            }

            return table;
        }
    }
}
