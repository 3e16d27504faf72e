/*
 * Reads a VTL pool summary into one table, with column names from the input's first line and rows
 * from between its first and last dash rules. BuildTable splits each row into cells of up to two
 * words and cuts rows that are too long down to the column count.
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
        public VtlPoolSummaryParser(string id, string ingest) : base(id, ingest)
        {
        }
        public override VtlPoolSummary Parse()
        {
            DataTable table = null;

            // One space joins two words into one column name and a wider gap starts a new one; a
            // lone one-character word does not match.
            var columnsNameCollection = Regex.Matches(Regex.Match(ingest, @"\A.*").Value, @"[\w*(\#]+\s?[\w%*)\#-.]+");
            if (columnsNameCollection.Count != 0)
            {
                // Greedy: rows run to the last dash rule, so any rule lines in between are read as
                // rows.
                var rowsForBuild = Regex.Matches(Regex.Match(ingest, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value, @"(?m)^(.+)$");
                table = BuildTable(columnsNameCollection, rowsForBuild);
            }

            var vtlPool = new VtlPoolSummary
            {
                Id = id,
                Body = ingest,
                Table = table
            };

            return vtlPool;
        }

        private DataTable BuildTable(MatchCollection columnsName, MatchCollection rowMatches)
        {
            // No rows gives a null table even when there are column names.
            if (rowMatches.Count == 0)
            {
                return null;
            }

            var dataTable = new DataTable();
            foreach (Match name in columnsName)
            {
                dataTable.Columns.Add(name.ToString());
            }
            
            foreach (Match match in rowMatches)
            {
                var rowValue = Regex.Matches(match.Value, @"([^\s]+\s?[^\s]*)").Cast<Match>()
                    .Select(x => x.Value.Strip()).ToArray();

                // Extra cells are dropped so Rows.Add does not throw; with four columns, a row
                // that splits into five cells keeps the first four. Shorter rows fill the leading
                // columns only.
                if (rowValue.Length <= columnsName.Count)
                {
                    dataTable.Rows.Add(rowValue);
                }
                else
                {
                    dataTable.Rows.Add(rowValue.Take(columnsName.Count).ToArray());
                }
            }

            return dataTable;
        }
    }
}
