/*
 * Builds the Table element that turns a sheet's range into a styled, filterable Excel table.
 * Generate creates the table with its id, name and range, and declares the markup-compatibility
 * and revision namespaces. It then stamps fixed uid attributes and appends an autofilter over the
 * same range, one column per data-source column, and the style info. The range always starts at A1
 * and is derived from the column and row counts given to the constructor.
 */
using System;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.ExcelGeneration.Helpers;
using GartaTro.ExcelGeneration.Interfaces;

namespace GartaTro.ExcelGeneration.Generators
{
    /// <summary>
    ///     Generates XlsxTable to be used in the Excel document as a helper to underlying table representation.
    /// </summary>
    public class ExcelTableGenerator
    {
        /// <summary>
        /// Declared on the table so that the xr and xr3 prefixes used in the uid attributes and in
        /// the Ignorable list resolve.
        /// </summary>
        private const string MC = @"http://schemas.openxmlformats.org/markup-compatibility/2006";
        private const string XR = @"http://schemas.microsoft.com/office/spreadsheetml/2014/revision";
        private const string XR3 = @"http://schemas.microsoft.com/office/spreadsheetml/2016/revision3";
        /// <summary>
        /// Sets the range width, while TableColumns comes from the data source's columns, so the
        /// two should agree in count.
        /// </summary>
        private readonly uint columnsCount;
        private readonly IExcelTableSheetDataSource sheetDataSource;

        private readonly uint sheetIndex;
        private readonly string sheetName;
        private readonly uint rowsCount;
        private readonly string tableStyleName;

        /// <summary>
        ///     Initializes new instance of the <see cref="ExcelTableGenerator" /> class.
        /// </summary>
        /// <param name="sheetName">The sheet name.</param>
        /// <param name="sheetIndex">The sheet index.</param>
        /// <param name="columnsCount">The columns count.</param>
        /// <param name="rowsCount">The rows count.</param>
        /// <param name="tableStyleName">The table style name.</param>
        /// <param name="sheetDataSource">The sheet data source.</param>
        public ExcelTableGenerator(string sheetName, uint sheetIndex, uint columnsCount, uint rowsCount, string tableStyleName,
            IExcelTableSheetDataSource sheetDataSource)
        {
            ValidationHelper.ValidateNullOrWhiteSpaceString(sheetName, nameof(sheetName));
            ValidationHelper.ValidateNullOrWhiteSpaceString(tableStyleName, nameof(tableStyleName));
            ValidationHelper.ValidateNullObject(sheetDataSource, nameof(sheetDataSource));

            this.sheetName = sheetName;
            this.sheetIndex = sheetIndex;
            this.columnsCount = columnsCount;
            this.rowsCount = rowsCount;
            this.tableStyleName = tableStyleName;
            this.sheetDataSource = sheetDataSource;
        }

        /// <summary>
        ///     Generates a XlsxTable instance.
        /// </summary>
        /// <returns>An <see cref="Table"/> instance.</returns>
        public Table Generate()
        {
            var table = CreateTable();

            // Declares the prefixes that the uid attributes added below refer to.
            SetNamespaces(table);
            SetAttributes(table);

            // Uses the same range as the table, so the filter buttons sit on the header row across
            // every table column.
            var autoFilter = CreateAutoFilter();
            var tableColumns = GenerateColumns();
            var tableStyle = CreateStyle(tableStyleName);

            table.Append(autoFilter);
            table.Append(tableColumns);
            table.Append(tableStyle);

            return table;
        }

        private Table CreateTable()
        {
            // Id reuses the sheet index, so tables on sheets with different indexes get distinct
            // ids. Name and DisplayName come from the sanitized sheet name, so Sales Q1 becomes
            // table_SalesQ1. Ignorable lets readers that don't know xr or xr3 skip those
            // attributes.
            return new Table
            {
                Id = sheetIndex,
                Name = GetTableName(),
                DisplayName = GetTableName(),
                Reference = GetTableRangeReference(columnsCount, rowsCount),
                TotalsRowShown = false,
                MCAttributes = new MarkupCompatibilityAttributes
                {
                    Ignorable = "xr xr3"
                }
            };
        }

        private string GetTableName()
        {
            return $"table_{Utilities.GetValidId(sheetName)}";
        }

        private static void SetNamespaces(Table table)
        {
            table.AddNamespaceDeclaration("mc", MC);
            table.AddNamespaceDeclaration("xr", XR);
            table.AddNamespaceDeclaration("xr3", XR3);
        }

        private static void SetAttributes(Table table)
        {
            table.SetAttribute(new OpenXmlAttribute("xr", "uid", XR, "{A1D9DD3A-3852-499D-B127-649CCE916A4F}"));
        }

        private AutoFilter CreateAutoFilter()
        {
            var autoFilter = new AutoFilter
            {
                Reference = GetTableRangeReference(columnsCount, rowsCount)
            };
            autoFilter.SetAttribute(new OpenXmlAttribute("xr", "uid", XR, "{8ED73628-3DF1-4D55-AA98-429FDE9F01DB}"));

            return autoFilter;
        }

        private TableColumns GenerateColumns()
        {
            var tableColumns = new TableColumns();

            uint columnIndex = 1;
            // Column ids are 1-based and follow the data source's order; each header name is the
            // column's Text.
            foreach (var column in sheetDataSource.GetColumns())
            {
                var tableColumn = new TableColumn
                {
                    Id = columnIndex,
                    Name = column.Text
                };
                tableColumn.SetAttribute(new OpenXmlAttribute("xr3", "uid", XR3, "{0DBF105D-55C1-445A-9956-BA5D38A20EAA}"));
                tableColumns.Append(tableColumn);

                columnIndex++;
            }

            return tableColumns;
        }

        /// <summary>
        /// Turns on row banding only; first-column, last-column and column-stripe emphasis stay
        /// off.
        /// </summary>
        private static TableStyleInfo CreateStyle(string tableStyleName)
        {
            return new TableStyleInfo
            {
                Name = tableStyleName,
                ShowFirstColumn = false,
                ShowLastColumn = false,
                ShowRowStripes = true,
                ShowColumnStripes = false
            };
        }

        /// <summary>
        /// A row count of 0 or 1 is raised to 2, so the table always covers the header plus one
        /// data row. For example, 3 columns and 1 row give A1:C2, and 3 columns and 50 rows give
        /// A1:C50.
        /// </summary>
        private static string GetTableRangeReference(uint columnsCount, uint rowsCount)
        {
            var calculatedRowsCount = rowsCount <= 1
                ? 2
                : rowsCount;
            var columnName = GetColumnName(columnsCount);

            return $"A1:{columnName}{calculatedRowsCount}";
        }

        /// <summary>
        /// Converts a 1-based column number to letters in bijective base 26 (A=1, Z=26, AA=27).
        /// Trace for 28: modulo 27%26=1 gives B and dividend becomes 27/26=1; then modulo 0 gives A
        /// and dividend becomes 0, so the result is AB. A column number of 0 skips the loop and
        /// returns null.
        /// </summary>
        private static string GetColumnName(uint columnNumber)
        {
            var dividend = columnNumber;
            string columnName = null;

            while (dividend > 0)
            {
                var modulo = (dividend - 1) % 26;
                // Prepends each letter, because the loop produces the least significant digit
                // first.
                columnName = $"{Convert.ToChar(65 + modulo)}{columnName}";
                dividend = (dividend - modulo) / 26;
            }

            return columnName;
        }
    }
}
