/*
 * Turns a SCSI target group listing into a DataTable, or keeps the text as a message when the
 * output is too short to be a table. Parse takes the headers from the first line and the rows from
 * between the dashed rules, and BuildTable splits each row into cells.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Linq;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStatistics
{
    public class ScsitargetGroupShowListParser : ParserBase<ScsitargetGroupShowList>
    {

        public ScsitargetGroupShowListParser(string id, string ingest) : base(id, ingest) { }

        public override ScsitargetGroupShowList Parse()
        {
            DataTable dataTable = null;
            

            // Matches only when the whole ingest is one line, or two lines each ending in a
            // newline. Longer output leaves message empty and sends it to table parsing.
            var message = Regex.Match(Ingest, @"\A.*(?:\n.*\n)?\Z").Value.Strip();

            if (String.IsNullOrEmpty(message))
            {
                // A column name may contain one single space, so a header such as "Group Name"
                // stays one column.
                MatchCollection colsName = Regex.Matches(Regex.Match(Ingest, @"\A.*").Value, @"[\w*(\#]+\s?[\w%*)\#-.]+");

                if (colsName.Count != 0)
                {
                    // The match is greedy, so the rows run from the line after the first dashed
                    // rule to the line before the last one.
                    MatchCollection rows = Regex.Matches(Regex.Match(Ingest, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value, @"(?m)^(.+)$");
                    dataTable = BuildTable(colsName, rows);
                }
                
            }


            return new ScsitargetGroupShowList
            {
                Id = Id,
                Body = Ingest,
                Message = message,
                Table = dataTable
            };
        }



        private DataTable BuildTable(MatchCollection columnsName, MatchCollection rowMatches)
        {
            if (rowMatches.Count == 0)
            {
                return null;
            }

            DataTable dataTable = new DataTable();


            foreach (Match item in columnsName)
            {
                dataTable.Columns.Add(item.ToString());
            }

            foreach (var item in rowMatches)
            {
                var matched = ((Match)item).Value;
                // Cells are separated by two or more whitespace characters. A row with more cells
                // than columns makes Rows.Add throw.
                var r = Regex.Matches(matched, @"[^\s]+(?:\s[^\s]+)*(?:\s)?").Cast<Match>().Select(x => x.Value.Strip()).ToArray();
                dataTable.Rows.Add(r);
            }

            return dataTable;
        }
    }
}
