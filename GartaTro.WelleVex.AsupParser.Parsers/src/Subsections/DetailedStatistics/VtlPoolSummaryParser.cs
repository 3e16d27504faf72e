/*
 * Reads a VTL pool summary into a DataTable, with headers from the first line and rows from
 * between the first and last dashed rules. BuildTable cuts each row to the number of header
 * columns.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStatistics
{
    public class VtlPoolSummaryParser : ParserBase<VtlPoolSummary>
    {
        public VtlPoolSummaryParser(string id, string ingest) : base(id, ingest) { }

        public override VtlPoolSummary Parse()
        {
            DataTable vtlPoolConfigurationTable = null;

            // A header name may contain one single space, so two words separated by one space form
            // a single column.
            MatchCollection colsName = Regex.Matches(Regex.Match(this.Ingest, @"\A.*").Value, @"[\w*(\#]+\s?[\w%*)\#-.]+");

            if (colsName.Count != 0)
            {
                // The match is greedy, so the rows run from after the first dashed rule to before
                // the last one.
                MatchCollection rows = Regex.Matches(Regex.Match(this.Ingest, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value, @"(?m)^(.+)$");

                vtlPoolConfigurationTable = this.BuildTable(colsName, rows);
            }

            return new VtlPoolSummary
            {
                Id = Id,
                Body = Ingest,
                Table = vtlPoolConfigurationTable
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
                // Cells are separated by two or more whitespace characters.
                var w = Regex.Matches(((Match)item).Value, @"[^\s]+(?:\s[^\s]+)*(?:\s)?").Cast<Match>().Select(x => x.Value.Strip()).ToArray();

                // Extra cells are dropped: with 4 columns, a row of 5 cells keeps its first 4. A
                // shorter row leaves its last columns unset.
                if (w.Length <= columnsName.Count)
                {
                    dataTable.Rows.Add(w);
                }
                else
                {
                    dataTable.Rows.Add(w.Take(columnsName.Count).ToArray());
                }
            }

            return dataTable;
        }
    }
}
