/*
 * Builds the command table and the failure table of a SCSI target port report. Parse finds the
 * sections starting at "System Address " and passes the first two to GetTable. GetColumns joins
 * each name on the first header line with the right-aligned word below it, and BuildTable fills in
 * the rows. Output of one or two lines is kept only as a message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStatistics
{
    public class ScsitargetPortShowDetailedStatsParser : ParserBase<ScsitargetPortShowDetailedStats>
    {
        public ScsitargetPortShowDetailedStatsParser(string id, string ingest) : base(id, ingest) { }

        public override ScsitargetPortShowDetailedStats Parse()
        {
            var message = Regex.Match(Ingest, @"\A.*(?:\n.*)?\Z");

            DataTable commandsTable = null;
            DataTable failuresTable = null;
            // Lazy matching ends each section right after its second dash run that closes a line:
            // the rule under the headers and the rule after the rows.
            MatchCollection dataSections = Regex.Matches(this.Ingest, @"(?s)System Address .*?(?:-{2,}(?:\n).*?){2}");

            // Both tables are built only when there are at least two sections. Any sections after
            // the second are ignored.
            if (string.IsNullOrEmpty(message.Value) && dataSections.Count > 1)
            {
                commandsTable = this.GetTable(dataSections[0].Value);
                failuresTable = this.GetTable(dataSections[1].Value);
            }
            return new ScsitargetPortShowDetailedStats
            {
                Id = Id,
                Body = Ingest,
                Message = message.Value,
                CommandsTable = commandsTable,
                FailuresTable = failuresTable
            };
        }

        private DataTable GetTable(string tableMatch)
        {
            // Group 1 is the section's first line and group 2 its second, which are the two header
            // lines.
            var sections = Regex.Match(tableMatch, @"(\A.*)\n(.*)");

            var columnNames = Regex.Matches(sections.Groups[1].Value,
                @"[\w*(\#]+\s?[\w%*)\#-.]+").Cast<Match>().ToList();

            var aliases = Regex.Matches(sections.Groups[2].Value,
                @"[\w*(\#]+\s?[\w%*)\#-.]+").Cast<Match>().ToList();

            // The match is greedy, so the rows are the lines between the first and last dashed
            // rules of the section.
            var stamps = Regex.Matches(Regex.Match(tableMatch, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value,
                @"(?m)^(.+)$");

            var columns = GetColumns(columnNames, aliases);

            return BuildTable(columns, stamps);
        }

        private List<String> GetColumns(List<Match> columnNames, List<Match> aliases)
        {
            var columns = new List<String>(); 
            foreach (var columnName in columnNames)
            {
                // Names are paired by equal end offsets, because the header lines are
                // right-aligned. For example, "Read" ending at offset 30 over "Cmds" ending at 30
                // gives "Read Cmds". A name with no partner keeps a trailing space, as in "Read ".
                columns.Add(string.Format("{0} {1}",columnName,aliases.Find(a => a.Index + a.Length == columnName.Index + columnName.Length)?.Value));
            }
            
            return columns;
        }

        
        private DataTable BuildTable(List<String> columnsName, MatchCollection rowMatches)
        {
          
            if (rowMatches.Count == 0)
            {
                return null;
            }

            DataTable dataTable = new DataTable();


            foreach (var item in columnsName)
            {
                dataTable.Columns.Add(item);
            }

            foreach (var item in rowMatches)
            {
                var value = ((Match)item).Value;
                // Cells are separated by two or more whitespace characters.
                var r = Regex.Matches(value, @"[^\s]+(?:\s[^\s]+)*(?:\s)?").Cast<Match>().Select(x => x.Value.Strip()).ToArray();
                dataTable.Rows.Add(r);
            }

            return dataTable;
        }
    }
}
