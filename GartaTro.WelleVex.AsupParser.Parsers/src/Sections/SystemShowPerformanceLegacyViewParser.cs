/*
 * Turns a legacy performance listing into a SystemShowPerformanceLegacyView. Parse first looks for
 * a "****" banner line. If one is found, it becomes the message and no table is built. Otherwise
 * the text after the first blank line is split into four header lines and the data lines. The
 * header lines are aligned by character position to name the DataTable columns. Each data line is
 * matched by one large pattern whose capture groups become a row. Columns are added before rows
 * and rows are filled by position, so the header must yield the columns the data pattern fills.
 */
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class SystemShowPerformanceLegacyViewParser : ParserBase<SystemShowPerformanceLegacyView>
    {
        public SystemShowPerformanceLegacyViewParser(string id, string ingest)
            : base(id, ingest)
        {
        }

        public override SystemShowPerformanceLegacyView Parse()
        {
            // Stays null when a banner is found or when neither header nor values have text, so
            // callers get a null Table rather than an empty one.
            DataTable dataTable = null;
            Match message = Regex.Match(ingest, @"(\*{4}.+)");
            if (string.IsNullOrEmpty(message.Value))
            {
                // The lookbehind on two newlines starts the body after the first blank line; with
                // (?s) it runs to the end of the input, and it is empty if there is no blank line.
                var body = Regex.Match(ingest, @"(?s)(?<=\n{2}).*").Value;

                // Group 1 takes four lines as the header and group 2 the further non-empty lines,
                // stopping at the next blank line.
                var match = Regex.Match(body, @"((?:.+\n?){4})((?:.+\n?)*)");
                var header = match.Groups[1].Value;
                var values = match.Groups[2].Value;

                // A table is created if either part has text, so a header with no data lines still
                // yields a table holding only columns.
                if (!string.IsNullOrWhiteSpace(header) || !string.IsNullOrWhiteSpace(values))
                {
                    dataTable = new DataTable();

                    if (!string.IsNullOrWhiteSpace(header))
                    {
                        AddColumnsFromHeaderToTable(header, dataTable);
                    }

                    if (!string.IsNullOrWhiteSpace(values))
                    {
                        AddValuesFromBodyToTable(values, dataTable);
                    }
                }
            }

            // Body keeps the whole input; Message is the trimmed banner, or null when none was
            // found, because Strip returns null for empty text.
            return new SystemShowPerformanceLegacyView
            {
                Id = id,
                Body = ingest,
                Message = message.Value.Strip(),
                Table = dataTable
            };
        }

        private void AddColumnsFromHeaderToTable(string header, DataTable table)
        {
            var headerLines = Regex.Matches(header, @".+\n?");
            // A spanner is either a dash-framed title, whose inner text including its spaces is
            // group 1, or a bare word in group 2.
            var spanners = Regex.Matches(headerLines[0].Value, @"-+([\w|\(|\)|\/|\s]+)-+|(\w+)").Cast<Match>().ToList().Where(s => !string.IsNullOrWhiteSpace(s.Value)).ToList();
            IEnumerable<Match> unitCollection = Regex.Matches(headerLines[1].Value, @"[^\s]+").Cast<Match>().ToList();
            // Each sub-column match keeps its trailing whitespace, which IsSubColumnPart later
            // uses to tell single-space from double-space gaps.
            IEnumerable<Match> subColumnCollection = Regex.Matches(headerLines[2].Value, @".*?\s+").Cast<Match>().ToList();
            var columnCollection = Regex.Matches(headerLines[3].Value, @"[^\s]+").Cast<Match>().ToList();
            Match spanner = null;

            // Each fourth-line token yields one or more columns; its dashes are trimmed and the
            // rest is appended to every column name it produces.
            foreach (Match unitMatch in columnCollection)
            {
                var unit = unitMatch.Value.Trim('-');

                // A new spanner is chosen only at the start or once the token starts past the
                // current spanner's end, so all tokens under one spanner share it.
                if ((spanner != null && !IsItemWithinAnotherItem(unitMatch, spanner)) || spanner == null)
                {
                    // Used spanners are removed, so this picks the leftmost remaining spanner that
                    // starts at or before the token.
                    spanner = spanners.FirstOrDefault(x => unitMatch.Index >= x.Index);
                }

                var spannerValue = string.Empty;
                if (spanner != null)
                {
                    // On later tokens under the same spanner, Remove finds nothing and the list is
                    // unchanged.
                    spanners.Remove(spanner);
                    spannerValue = string.IsNullOrEmpty(spanner.Groups[1].Value) ? spanner.Groups[2].Value : spanner.Groups[1].Value;
                }

                // Items only need to start by the token's end, so items further left also pass;
                // consumed items are removed at the loop's end, leaving just those after the
                // previous token.
                var matchedSubColumns = subColumnCollection.Where(sc => IsItemWithinAnotherItem(sc, unitMatch)).ToList();
                var matchedColumns = unitCollection.Where(c => IsItemWithinAnotherItem(c, unitMatch)).ToList();
                var columnsWithSubColumn = GetColumnsWithSubColumn(matchedColumns, matchedSubColumns);

                foreach (var item in columnsWithSubColumn)
                {
                    var column = BuildColumn(spannerValue, item, unit);
                    table.Columns.Add(column);
                }

                subColumnCollection = subColumnCollection.Except(matchedSubColumns);
                unitCollection = unitCollection.Except(matchedColumns);
            }
        }

        private static void  AddValuesFromBodyToTable(string body, DataTable table)
        {
            var lines = Regex.Matches(body, @".+\n?");  // split the ingest into lines

            for (int i = 0; i < lines.Count; i++)
            {
                // Has one capture group per value, in column order; group 0 is skipped below, and
                // DataTable rejects a row with more values than columns.
                var pattern = @"(\d{4}\/\d{1,2}\/\d{1,2})\s{1,}(\d{2}:\d{2}:\d{2})\s{1,}((?:\d+\.\d+%?)|-%?)\s{1,}((?:\d+\.\d+%?)|-%?)\s{1,}((?:(?:\d+\.\d+)|-)\/\s{0,}(?:(?:\d+\.\d+)|-))\s{1,}((?:(?:\d+\.\d+)|-)\/\s{0,}(?:(?:\d+\.\d+)|-))\s{1,}((?:\d+|-)%?)\s{1,}((?:\d+\.\d+%?)|-%?)\s{1,}((?:(?:\d+\.\d+)|-)\/\s{0,}(?:(?:\d+\.\d+)|-))\s{1,}((?:(?:\d+\.\d+)|-)\/\s{0,}(?:(?:\d+\.\d+)|-))\s{1,}((?:\d+\.\d+%?)|-%?)\s{1,}((?:\d+\.\d+%?)|-%?)\s{1,}((?:\d+|-)%?)\s{1,}((?:\d+|-)%?)\s{1,}((?:\d+|-)%?)\s{1,}((?:\d+|-)%?)\s{1,}((?:\d+|-)%?)\s{1,}(\d+\/)\s{0,}(\d+\/)\s{0,}(\d+\/)\s{0,}(\d+\/)\s{0,}(\d+\/)\s{0,}((?:\d+|-)%?)\s{1,}(\d+\/\s?\d+)\s{1,}(.+)\s{1,}((?:\d+|-)%\/\s{0,}(?:\d*|-)%\[.*])\s{1,}((?:\d+|-)%\[.*])\s{1,}((?:(?:\d+\.\d+)|-)\/\s{0,}(?:(?:\d+\.\d+)|-))\s{1,}((?:(?:\d+\.\d+)|-)\/\s{0,}(?:(?:\d+\.\d+)|-))\s{1,}(\d+.\d+[A-Z].\s{0,}\d+.\d+[A-Z])(?:\s{1,})(\d+.\d+[A-Z].\s{0,}\d+.\d+[A-Z])(?:\s{1,})(\d+.\d+[A-Z].\s{0,}\d+.\d+[A-Z])(?:\s{1,})(\d+.\d+[A-Z].\s{0,}\d+.\d+[A-Z])(?:\s{1,})(\d+.\d+[A-Z].\s{0,}\d+.\d+[A-Z])(?:\s{1,})(\d+.\d+[A-Z].\s{0,}\d+.\d+[A-Z])(?:\s{1,})(\d+.\d+[A-Z].\s{0,}\d+.\d+[A-Z])(?:\s{1,})(\d+.\d+[A-Z].\s{0,}\d+.\d+[A-Z])(?:\s{1,})?";
                var groups = Regex.Match(lines[i].Value, pattern).Groups;  // split each line into values

                table.Rows.Add(groups.Cast<Group>().Select(v => v.Value).Skip(1).ToArray());
            }
        }

        private static bool IsItemWithinAnotherItem(Match item, Match anotherItem)
        {
            // Example: a token at index 10 with length 5 accepts any item starting at index 15 or
            // earlier.
            return item.Index <= anotherItem.Index + anotherItem.Length;
        }

        private List<string> GetColumnsWithSubColumn(List<Match> matchedColumns, List<Match> matchedSubColumns)
        {
            var items = new List<string>();
            var column = string.Empty;

            // Without sub-columns, the base names are used as they are.
            if (matchedSubColumns.Count == 0)
            {
                return matchedColumns.Select(m => m.Value).ToList();
            }

            for (int i = 0; i < matchedSubColumns.Count; i++)
            {
                var matchedColumn = GetMatchedColumnForSubColumn(matchedColumns, matchedSubColumns[i]);
                // Pairs the sub-column with the first base name it matches, e.g. "Ops" and "Read "
                // give "Ops Read ".
                column = matchedColumn != null ? $"{matchedColumn.Value} {matchedSubColumns[i].Value}" : matchedSubColumns[i].Value;

                // A sub-column ending in a single space is joined with the next one, which is then
                // skipped: "Read " then "Write  " give "Ops Read Write" after trimming. At most
                // one part is joined, and the last sub-column never is.
                if (IsSubColumnPart(matchedSubColumns[i].Value) && matchedSubColumns.Count - 1 != i)
                {
                    column += matchedSubColumns[i + 1].Value;
                    i++;
                }

                items.Add(column.Trim());
            }

            return items;
        }

        private static Match GetMatchedColumnForSubColumn(List<Match> matchedColumns, Match subColumnMatch)
        {
            return matchedColumns.FirstOrDefault(c => IsColumnMatchesSubColumn(subColumnMatch, c));
        }

        private static bool IsColumnMatchesSubColumn(Match subColumnMatch, Match c)
        {
            var isStart = subColumnMatch.Index >= c.Index;
            // True when the sub-column starts at or after the column, or starts before it but
            // reaches its start; since the first match wins, any sub-column at or after the first
            // column's start takes that first column.
            var isEnd = subColumnMatch.Index + subColumnMatch.Length >= c.Index && !(subColumnMatch.Index > c.Index);

            return isStart || isEnd;
        }

        private static bool IsSubColumnPart(string subColumnName)
        {
            // Two trailing spaces or a trailing "/ " mark a finished name; anything else is
            // treated as a part to join.
            return !subColumnName.EndsWith("  ") && !subColumnName.EndsWith("/ ");
        }

        private static string BuildColumn(string spanner, string columnWithSubColumn, string unit)
        {
            var column = string.Empty;

            if (!string.IsNullOrEmpty(spanner))
            {
                // Names take the form spanner, column, unit; DataColumnCollection.Add throws
                // DuplicateNameException if two columns end up with the same name.
                column += spanner + " ";
            }

            column += columnWithSubColumn;

            if (!string.IsNullOrEmpty(unit))
            {
                column += $" {unit}";
            }

            return column;
        }
    }
}
