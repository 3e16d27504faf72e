/*
 * Reads a fixed-width text table whose columns are marked by a dashed rule under the header, and
 * returns it as a DataTable. Build splits the text into header lines, the rule line and the body
 * lines. BuildRowPattern turns the rule's dash runs into one regex of column widths. That pattern
 * cuts the header lines, which are joined into column names, and then each body line, which
 * becomes one row. Null is returned when no body row is read.
 */
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders
{
    public static class IndentedTableBuilder
    {
        public static DataTable Build(string input)
        {
            var dataTable = new DataTable();

            // The leading group is greedy, so when several dash lines exist the header rule is the
            // second-to-last one and the table ends at the last. The body lines between them keep
            // their newlines, which the row pattern needs.
            var tableRegex =
                @"(?ms)(\A.+)" +
                //header
                @"((?:^(?:\s+)?-{2,}).*?$)\n" + 
                //body
                @"(.*)" +
                @"(?:(?:^(?:\s+)?-{2,}).*?$)";

            var tableMatch = Regex.Match(input, tableRegex);
            if (!tableMatch.Success)
            {
                dataTable.Dispose();
                return null;
            }
            var headerTitleRow = tableMatch.Groups[1].Value;
            var headerUnderscoreRow = tableMatch.Groups[2].Value;
            var otherRows = tableMatch.Groups[3].Value;
            // Each dash run, up to the next whitespace, is one column. Its Index is measured from
            // the start of the rule line, so any indentation counts as offset.
            var rowPattern = BuildRowPattern(Regex.Matches(headerUnderscoreRow, @"-[^\s]*"));
            var headerRowsMatches = Regex.Matches(headerTitleRow, rowPattern);
            var bodyRowsMatches = Regex.Matches(otherRows, rowPattern);

            AddColumnNamesToTable(headerRowsMatches, dataTable);
            AddBodyCellsToTable(bodyRowsMatches, dataTable, rowPattern);

            // A table with columns but no rows is disposed and null is returned, so callers get
            // null for both an unmatched and an empty table.
            if (dataTable.Rows.Count == 0)
            {
                dataTable.Dispose();
                return null;
            }

            return dataTable;
        }

        /// <summary>
        /// Example: the rule "-----  ---  ------" has runs at 0 (length 5), 7 (length 3) and 12
        /// (length 6), giving "(?:.{0})(.{5}).{2}(.{0,3})(?:.{2})?(?:(.+))?\n". Inner columns are
        /// exact widths, the second-to-last may be shorter and its gap is optional, and the last
        /// column takes the rest of the line. Every match must end in a newline.
        /// </summary>
        private static string BuildRowPattern(MatchCollection ruleMatches)
        {
            var rowPattern = new StringBuilder();
            for (var ruleMatchIndex = 0; ruleMatchIndex < ruleMatches.Count; ruleMatchIndex++)
            {
                // The first run's offset skips the text before column one. With a single run, the
                // pattern is only that skip plus the last-column group.
                if (ruleMatchIndex == 0)
                    rowPattern.Append("(?:.{").Append(ruleMatches[ruleMatchIndex].Index).Append("})");

                if (ruleMatchIndex == (ruleMatches.Count - 1))
                {
                    //last group
                    rowPattern.Append(@"(?:(.+))?" + '\n');
                }
                else if (ruleMatchIndex == (ruleMatches.Count - 2))
                {
                    //2nd last group
                    var groupEndSpaceCount = ruleMatches[ruleMatchIndex + 1].Index - (ruleMatches[ruleMatchIndex].Index + ruleMatches[ruleMatchIndex].Length);
                    rowPattern.Append("(.{0,").Append(ruleMatches[ruleMatchIndex].Length).Append("})")
                        .Append("(?:.{").Append(groupEndSpaceCount).Append("})?");
                }
                else
                {
                    var groupEndSpaceCount = ruleMatches[ruleMatchIndex + 1].Index - (ruleMatches[ruleMatchIndex].Index + ruleMatches[ruleMatchIndex].Length);
                    rowPattern.Append("(.{").Append(ruleMatches[ruleMatchIndex].Length).Append("}).{")
                        .Append(groupEndSpaceCount).Append('}');
                }
            }

            return rowPattern.ToString();
        }

        private static void AddColumnNamesToTable(MatchCollection headerRowsMatches, DataTable table)
        {
            // Group 0 is the whole line, so there is one column per capture group. Header lines
            // are cut with the same widths as body lines.
            var columnNames = new string[headerRowsMatches[0].Groups.Count - 1];

            // Header cells from several lines stack per column and are joined with a space, so
            // "Used" above "(GiB)" becomes "Used (GiB)".
            for (var rowIndex = 0; rowIndex < headerRowsMatches.Count; rowIndex++)
            {
                var match = headerRowsMatches[rowIndex];
                for (var groupIndex = 1; groupIndex < match.Groups.Count; groupIndex++)
                {
                    var value = match.Groups[groupIndex].Value.Trim();
                    if (!string.IsNullOrEmpty(value))
                    {
                        if (!string.IsNullOrEmpty(columnNames[groupIndex - 1]))
                            columnNames[groupIndex - 1] += ' ';
                        columnNames[groupIndex - 1] += value;
                    }
                }
            }

            var columnNameDuplicateCounts = new Dictionary<string, int>();
            for (var columnNameIndex = 0; columnNameIndex < columnNames.Length; columnNameIndex++)
            {
                var columnName = columnNames[columnNameIndex];
                // A column with no header text is named with index+1 spaces, which keeps blank
                // columns distinct: the first is " " and the third "   ".
                if (columnName == null)
                {
                    table.Columns.Add(new string(' ', columnNameIndex + 1));
                    continue;
                }

                // A repeated name gets a count suffix, so a second "Size" becomes "Size-2" and a
                // third "Size-3".
                if (columnNameDuplicateCounts.ContainsKey(columnName))
                {
                    columnNameDuplicateCounts[columnName]++;
                    table.Columns.Add(columnName + '-' + columnNameDuplicateCounts[columnName]); //de-dup handling
                }
                else
                {
                    columnNameDuplicateCounts[columnName] = 1;
                    table.Columns.Add(columnName);
                }
            }
        }

        private static void AddBodyCellsToTable(MatchCollection bodyRowsMatches, DataTable table, string rowPattern)
        {
            //shrink
            var HasEncrypted = table.Columns.Contains("Encrypted");
            //shrink end

            foreach (Match bodyRowMatch in bodyRowsMatches)
            {
                // Group 0 is skipped, so the cells line up with the columns in order, and each
                // cell is passed through Strip.
                var bodyRow =
                    bodyRowMatch
                    .Groups
                    .Cast<Group>()
                    .Skip(1)
                    .Select(value => value.Value.Strip())
                    .ToArray();

                //shrink
                if (HasEncrypted && bodyRow.Length > 7 && bodyRow[7] == "NO   YES")
                {
                    // In tables with an Encrypted column, a row whose eighth cell reads "NO   YES"
                    // is cut again. First six spaces are inserted at position 232 of the matched
                    // line, only when the line is at least that long. The second match stops with
                    // RegexMatchTimeoutException after five seconds.
                    var bodyRowMatchValue = bodyRowMatch.Value.Length >= 232 ? bodyRowMatch.Value.Insert(232, new string(' ', 6)) : bodyRowMatch.Value;
                    var retryBodyRowMatch = Regex.Match(bodyRowMatchValue, rowPattern, RegexOptions.None, System.TimeSpan.FromMilliseconds(5000)); //timeout 5 seconds

                    bodyRow =
                        retryBodyRowMatch
                        .Groups
                        .Cast<Group>()
                        .Skip(1)
                        .Select(value => value.Value.Strip())
                        .ToArray();
                }
                //shrink end

                table.Rows.Add(bodyRow);
            }
        }
    }
}
