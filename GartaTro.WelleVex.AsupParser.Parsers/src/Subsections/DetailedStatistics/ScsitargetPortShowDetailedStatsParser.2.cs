/*
 * Reads port statistics output into a commands table and a failures table, unless the text is a
 * short message. Parse finds sections that each begin at "System Address " and end after their
 * second dash line, then hands the first two to GetTable. GetTable names the columns from the
 * first two lines through GetColumns, and BuildTable splits the rows between the dash lines into
 * cells.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStatistics
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;
    using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics;
    using GartaTro.WelleVex.AsupParser.Parsers.Extensions;

    /// <summary>
    /// Parser of sub-section SCSI target port show detailed stats
    /// </summary>
    /// <seealso cref="GartaTro.WelleVex.AsupParser.Parsers.ParserBase{ScsitargetPortShowDetailedStats}" />
    public class ScsitargetPortShowDetailedStatsParser : ParserBase<ScsitargetPortShowDetailedStats>
    {
        /// <inheritdoc />
        public ScsitargetPortShowDetailedStatsParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <inheritdoc />
        public override ScsitargetPortShowDetailedStats Parse()
        {
            // Matches only when the text is one or two lines, so longer output leaves Message
            // empty.
            Match message = Regex.Match(this.ingest, @"\A.*(?:\n.*)?\Z");
            DataTable commandsTable = null;
            DataTable failuresTable = null;
            MatchCollection tablesMatches = Regex.Matches(this.ingest, @"(?s)System Address .*?(?:-{2,}(?:\n).*?){2}");
            // Both tables need at least two sections. A third or later section is ignored.
            if (string.IsNullOrEmpty(message.Value) && tablesMatches.Count > 1)
            {
                commandsTable = this.GetTable(tablesMatches[0].Value);
                failuresTable = this.GetTable(tablesMatches[1].Value);
            }

            return new ScsitargetPortShowDetailedStats
            {
                Id = this.id,
                Body = this.ingest,
                Message = message.Value,
                CommandsTable = commandsTable,
                FailuresTable = failuresTable
            };
        }

        private DataTable GetTable(string tableMatch)
        {
            // The first line holds the column names and the second the words printed under them.
            Match tableMatches = Regex.Match(tableMatch, @"(\A.*)\n(.*)");
            List<Match> columnNames = Regex.Matches(tableMatches.Groups[1].Value, @"[\w*(\#]+\s?[\w%*)\#-.]+").Cast<Match>().ToList();
            List<Match> aliases = Regex.Matches(tableMatches.Groups[2].Value, @"[\w*(\#]+\s?[\w%*)\#-.]+").Cast<Match>().ToList();

            MatchCollection rowMatches = Regex.Matches(Regex.Match(tableMatch, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value, @"(?m)^(.+)$");
            List<string> columnsNames = this.GetColumns(columnNames, aliases);

            return this.BuildTable(columnsNames, rowMatches);
        }

        private List<string> GetColumns(List<Match> columnNames, List<Match> aliases)
        {
            List<string> result = new List<string>();
            foreach (Match columnName in columnNames)
            {
                // A name is paired with the alias whose end offset equals its own. For example, a
                // name at offset 10 of length 5 and an alias at offset 12 of length 3 both end at
                // 15. With no such alias, the null argument formats as empty and leaves a trailing
                // space after the name.
                result.Add(string.Format("{0} {1}", columnName, aliases.Find(x => x.Index + x.Length == columnName.Index + columnName.Length)?.Value));
            }

            return result;
        }

        private DataTable BuildTable(List<string> columnsName, MatchCollection rowMatches)
        {
            if (rowMatches.Count == 0)
            {
                return null;
            }

            DataTable table = new DataTable();

            foreach (string columnName in columnsName)
            {
                table.Columns.Add(columnName);
            }

            foreach (Match rowItem in rowMatches)
            {
                // A cell is one or two words joined by one space. Runs of two or more spaces
                // separate cells.
                string[] rows = Regex.Matches(rowItem.Value, @"([^\s]+\s?[^\s]*)").Cast<Match>().Select(x => x.Value.Strip()).ToArray();
                table.Rows.Add(rows);
            }

            return table;
        }
    }
}
