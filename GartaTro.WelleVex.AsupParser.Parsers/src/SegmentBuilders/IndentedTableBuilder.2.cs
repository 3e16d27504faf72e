/*
 * Turns a fixed-width text table into a DataTable of strings: header lines, a dashed rule, rows,
 * then a closing dashed rule. The opening rule fixes the layout, since each dash run gives a
 * column's start offset and width. BuildRowPattern turns those runs into one regex with a capture
 * group per column, and the same regex is applied to both the header block and the row block.
 * Header pieces from several lines are merged into column names, and then each row match becomes a
 * DataRow. Null is returned when the text has no pair of rule lines or yields no rows.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;

namespace GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders
{
    public static class IndentedTableBuilder
    {
        public static DataTable Build(string input)
        {
            var table = new DataTable();

            // Because the header group is greedy, the opening rule is the second-to-last dashed
            // line, and the body is whatever lies between the last two dashed lines.
            var tableMatch = Regex.Match(input,
                @"(?ms)(\A.+)((?:^(?:\s+)?-{2,}).*?$)\n(.*)(?:(?:^(?:\s+)?-{2,}).*?$)");
            if (!tableMatch.Success)
            {
                table.Dispose();

                return null;
            }
            var headers = tableMatch.Groups[1].Value;
            var ruleRow = tableMatch.Groups[2].Value;
            var bodyRows = tableMatch.Groups[3].Value;
            var rowRulePattern = BuildRowPattern(Regex.Matches(ruleRow, @"-[^\s]*"));

            var columnNamesMatches = Regex.Matches(headers, rowRulePattern);
            var bodyRowsMatches = Regex.Matches(bodyRows, rowRulePattern);

            AddColumnNamesToTable(columnNamesMatches, table);

            AddBodyCellsToTable(bodyRowsMatches, table);

            if (table.Rows.Count == 0)
            {
                table.Dispose();

                return null;
            }
            
            return table;
        }

        /// <summary>
        /// For the rule "---- ---  --" (runs at index 0 length 4, 5/3 and 10/2) this builds
        /// (?:.{0})(.{4}).{1}(.{0,3})(?:.{2})?(?:(.+))?\n. Middle columns are fixed width, the
        /// second-to-last may be short, the last takes the rest of the line, and every matched line
        /// must end with a newline.
        /// </summary>
        private static string BuildRowPattern(MatchCollection ruleMatches)
        {
            var sb = new StringBuilder();

            for (var i = 0; i < ruleMatches.Count; i++)
            {
                if (i == 0)
                {
                    sb.Append(@"(?:.{").Append(ruleMatches[i].Index).Append(@"})");
                }

                if (i == ruleMatches.Count - 1)
                {
                    sb.Append(@"(?:(.+))?");
                    sb.Append("\n");
                }
                else if (i == ruleMatches.Count - 2)
                {
                    var offsetLength = ruleMatches[i + 1].Index - (ruleMatches[i].Index + ruleMatches[i].Length);
                    sb.Append(@"(.{0,").Append(ruleMatches[i].Length).Append(@"})(?:.{").Append(offsetLength).Append(@"})?");
                }
                else
                {
                    var offsetLength = ruleMatches[i + 1].Index - (ruleMatches[i].Index + ruleMatches[i].Length);
                    sb.Append(@"(.{").Append(ruleMatches[i].Length).Append(@"}).{")
                        .Append(offsetLength)
                        .Append("}");
                }
            }

            return sb.ToString();
        }

        private static void AddColumnNamesToTable(MatchCollection headerRowsMatches, DataTable table)
        {
            // The column count is read from the first match's groups, so at least one header line
            // must match.
            var columnsNames = new string[headerRowsMatches[0].Groups.Count - 1];

            for (int i = 0; i < headerRowsMatches.Count; i++)
            {
                var currentMatch = headerRowsMatches[i];

                for (int j = 1; j < currentMatch.Groups.Count; j++)
                {
                    var headerNamePart = currentMatch.Groups[j].Value.Trim();

                    if (string.IsNullOrEmpty(headerNamePart))
                    {
                        continue;
                    }

                    // Pieces from successive header lines are joined with a space, so "Pre-Comp"
                    // above "(GiB)" gives "Pre-Comp (GiB)".
                    if (!string.IsNullOrEmpty(columnsNames[j - 1]))
                    {
                        columnsNames[j - 1] += " ";
                    }

                    columnsNames[j - 1] += headerNamePart;
                }
            }

            var columnNamesRepetitions = new Dictionary<string, int>();
            
            for (int i = 0; i < columnsNames.Length; i++)
            {
                var columnName = columnsNames[i];
                
                // A column with no header text is named with i + 1 spaces, which is unique per
                // position. A repeated name gets a counter, so "Used", "Used" become "Used" and
                // "Used-2".
                if (columnName == null)
                {
                    table.Columns.Add(new string(' ', i + 1));
                }
                else if (columnNamesRepetitions.ContainsKey(columnName))
                {
                    columnNamesRepetitions[columnName]++;
                    table.Columns.Add($@"{columnName}-{columnNamesRepetitions[columnName]}");
                }
                else
                {
                    columnNamesRepetitions[columnName] = 1;
                    table.Columns.Add(columnName);
                }
            }
        }

        private static void AddBodyCellsToTable(MatchCollection bodyRowsMatches, DataTable table)
        {
            foreach (Match bodyRowMatch in bodyRowsMatches)
            {
                // The same pattern built the headers, so each row has exactly one value per
                // column; optional groups that took no part give empty strings.
                var cells = bodyRowMatch.Groups.Cast<Group>()
                    .Skip(1)
                    .Select(v => v.Value.Strip())
                    .ToArray();
                    
                table.Rows.Add(cells);
            }
        }
    }
}
