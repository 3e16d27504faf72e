/*
 * Writes a sheet as an Excel table. The worksheet XML is streamed with column definitions, a
 * header row, data rows and a table-part reference, and then a TableDefinitionPart is attached
 * whose range is built from the column and row counts. The header comes first because WriteRows is
 * overridden to call WriteHeaders before the base row loop. The table style defaults to
 * TableStyleMedium2 and must not be blank.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.ExcelGeneration.Helpers;
using GartaTro.ExcelGeneration.Interfaces;
using GartaTro.ExcelGeneration.Models;
using System;
using System.Linq;

namespace GartaTro.ExcelGeneration.Generators
{
    public class ExcelTableSheetGenerator : ExcelSheetGeneratorBase
    {
        private const string DefaultTableStyle = "TableStyleMedium2";
        private readonly string tableStyleName;

        public ExcelTableSheetGenerator(string sheetName, IExcelTableSheetDataSource sheetDataSource, string tableStyleName = DefaultTableStyle, bool enableAutoSizeColumns = false, bool hideHeaders = false) : base(sheetName, sheetDataSource, enableAutoSizeColumns, hideHeaders)
        {
            ValidationHelper.ValidateNullOrWhiteSpaceString(tableStyleName, nameof(tableStyleName));
            this.tableStyleName = tableStyleName;
        }

        public ExcelTableSheetGenerator(IExcelSheetDataSource sheetDataSource, string tableStyle = DefaultTableStyle) : base(sheetDataSource)
        {
            ValidationHelper.ValidateNullOrWhiteSpaceString(tableStyle, nameof(tableStyle));
            this.tableStyleName = tableStyle;
        }

        public override void Generate(uint sheetIndex, WorksheetPart worksheetPart)
        {
            ValidationHelper.ValidateNullObject(worksheetPart, nameof(worksheetPart));

            var sheetName = GetSheetName();
            // The table width is the number of data-source columns, the same columns that produce
            // the header cells.
            var columnsCount = (uint)SheetDataSource.GetColumns().Count();
            var rowsCount = 0U;

            // Elements inside Worksheet follow the SpreadsheetML sequence of cols, then sheetData,
            // then tableParts. Reordering these calls produces an invalid sheet.
            using (var writer = OpenXmlWriter.Create(worksheetPart))
            {
                writer.WriteStartElement(new Worksheet());

                WriteColumns(writer);
                // Includes the header row: a header plus three data rows gives 4.
                rowsCount = WriteSheetData(writer);
                WriteTableParts(writer);

                writer.WriteEndElement();
            }

            // The relationship id passed to AddNewPart must equal the TablePart Id written by
            // WriteTableParts. Both come from GetTablePartId, so the worksheet's reference
            // resolves to this table.
            worksheetPart.AddNewPart<TableDefinitionPart>(GetTablePartId()).Table = GenerateTableDefinitionPart(sheetIndex, sheetName, columnsCount, rowsCount, SheetDataSource, tableStyleName);

            // Runs after the writer is disposed and uses the widths gathered while the rows were
            // written.
            if (EnableAutoSizeColumns)
                Utilities.AutoSizeColumns(worksheetPart.Worksheet, ColumnWidths);
        }

        protected override uint WriteRows(OpenXmlWriter writer)
        {
            ValidationHelper.ValidateNullObject(writer, nameof(writer));

            // The header is written before the data rows, so it becomes the first row of the table
            // range.
            base.WriteHeaders(writer);

            return base.WriteRows(writer);
        }

        private void WriteTableParts(OpenXmlWriter writer)
        {
            var tableParts = new TableParts();
            var tablePart = new TablePart { Id = GetTablePartId() };
            tableParts.Append(tablePart);

            writer.WriteElement(tableParts);
        }

        /// <summary>
        /// Derived from the sheet name, so sheets in one workbook get distinct ids only if their
        /// names map to distinct values under Utilities.GetValidId.
        /// </summary>
        private string GetTablePartId() => "tablePart_" + Utilities.GetValidId(GetSheetName());

        private static Table GenerateTableDefinitionPart(uint sheetIndex, string sheetName, uint columnsCount, uint rowsCount, IExcelTableSheetDataSource dataSource, string tableStyleName)
        {
            var excelTableGenerator = new ExcelTableGenerator(sheetName, sheetIndex, columnsCount, rowsCount, tableStyleName, dataSource);
            return excelTableGenerator.Generate();
        }
    }
}
