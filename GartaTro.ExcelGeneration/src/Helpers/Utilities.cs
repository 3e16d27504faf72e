/*
 * Shared helpers for sheet ids and column auto-sizing. GetValidId strips non-alphanumerics for use
 * in relationship ids and table names. Column sizing works in two steps.
 * UpdateMaxCharacterWidthPerColumn is called once per row and keeps the widest estimated length
 * per column position in a dictionary the caller owns. AutoSizeColumns then writes those maxima
 * into the worksheet's matching Column elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Spreadsheet;

namespace GartaTro.ExcelGeneration.Helpers
{
    internal static class Utilities
    {
        private const int Padding = 8;
        private const int DecimalPadding = 3;

        /// <summary>
        /// Cells whose style index is in numberStyles get decimal padding, and those in boldStyles
        /// get one extra character; indexes 6, 7 and 8 are in both lists and get both adjustments.
        /// </summary>
        private static readonly uint[] numberStyles = { 5, 6, 7, 8 };
        private static readonly uint[] boldStyles = { 1, 2, 3, 4, 6, 7, 8 };

        internal static string GetValidId(string id)
        {
            // Removes every character outside ASCII letters and digits, so "Q1 Sales!" becomes
            // "Q1Sales".
            return Regex.Replace(id, "[^a-zA-Z0-9]", string.Empty);
        }

        /// <summary>
        /// Expects the worksheet to already have a Columns child, and updates only Column elements
        /// that span a single column (Min equal to Max).
        /// </summary>
        internal static void AutoSizeColumns(Worksheet worksheet, Dictionary<int, int> maxColWidth)
        {
            var columns = worksheet.GetFirstChild<Columns>();

            foreach (var item in maxColWidth)
            {
                // Dictionary keys are zero-based positions, while Column Min and Max are
                // one-based.
                var colIndex = (uint)(item.Key + 1);
                var currentColumn = columns
                    .Elements<Column>()
                    .FirstOrDefault(r => r.Min == colIndex && r.Max == colIndex);

                if (currentColumn != null)
                    currentColumn.Width = Math.Ceiling((item.Value * (double)Padding + Padding) /
                                                       Padding);
            }
        }

        /// <summary>
        /// Keys are each cell's position within rowCells, not its column letter, so positions only
        /// line up with columns when rows list their cells contiguously from the first column.
        /// </summary>
        internal static void UpdateMaxCharacterWidthPerColumn(Dictionary<int, int> maxColWidth,
            IEnumerable<Cell> rowCells)
        {
            var colsIndex = 0;
            foreach (var cell in rowCells)
            {
                // A missing value counts as empty. "AB" measures 2 + 0.25 + 0.25 = 2.5, which
                // rounds up to 3.
                var cellTextLength = (int)Math.Ceiling(GetCalculatedLength(cell.CellValue == null ? string.Empty : cell.CellValue.InnerText));
                // Decimal padding is computed before the bold bump, so the quarter-length padding
                // is based on the length without the bold character.
                cellTextLength = GetNumberWithDecimalCellWidth(cell, cellTextLength);
                cellTextLength = GetBoldTextCellWidth(cell, cellTextLength);

                SetMaxWidthColumn(maxColWidth, colsIndex, cellTextLength);
                colsIndex++;
            }
        }

        /// <summary>
        ///     Added extra width to cells with Upper case letter
        /// </summary>
        /// <param name="cellValue"></param>
        /// <returns></returns>
        private static double GetCalculatedLength(string cellValue)
        {
            double lengthAdjustment = cellValue.Length;
            foreach (var letter in cellValue)
            {
                if (char.IsUpper(letter))
                    lengthAdjustment = lengthAdjustment + 0.25; //25% more per char
            }
            return lengthAdjustment;
        }

        private static void SetMaxWidthColumn(Dictionary<int, int> maxColWidth, int i, int cellTextLength)
        {
            // Keeps only the largest length seen at each position; the first cell at a position
            // creates the entry.
            if (maxColWidth.ContainsKey(i))
            {
                var value = maxColWidth[i];
                if (cellTextLength > value)
                    maxColWidth[i] = cellTextLength;
            }
            else
            {
                maxColWidth.Add(i, cellTextLength);
            }
        }

        private static int GetNumberWithDecimalCellWidth(Cell cell, int cellTextLength)
        {
            if (cell.StyleIndex != null && numberStyles.Contains(cell.StyleIndex.Value))
            {
                // The division is integer division before the cast, so a length of 10 gives 10/4 =
                // 2 and a total of 10 + 3 + 2 = 15.
                var padding = (int)Math.Truncate((decimal)(cellTextLength / 4));
                cellTextLength += DecimalPadding + padding;
            }

            return cellTextLength;
        }

        private static int GetBoldTextCellWidth(Cell row, int cellTextLength)
        {
            if (row.StyleIndex != null && boldStyles.Contains(row.StyleIndex.Value))
                cellTextLength += 1;

            return cellTextLength;
        }
    }
}
