/*
 * Streams a worksheet's column definitions, header row and data rows from a data source through an
 * OpenXmlWriter, and leaves the overall worksheet layout to a subclass's Generate. Subclasses call
 * WriteColumns and then WriteSheetData inside an open Worksheet element. WriteSheetData wraps
 * WriteRows, which a subclass may override to emit the header first through WriteHeaders. When
 * auto-sizing is enabled, the header row and each data row update the shared ColumnWidths map, so
 * subclasses should read it only after the rows have been written.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.ExcelGeneration.Helpers;
using GartaTro.ExcelGeneration.Interfaces;
using GartaTro.ExcelGeneration.Models;
using System.Collections.Generic;
using System.Linq;

namespace GartaTro.ExcelGeneration.Generators
{
    public abstract class ExcelSheetGeneratorBase : IExcelSheetGenerator
    {
        private readonly string sheetName;
        public abstract void Generate(uint sheetIndex, WorksheetPart worksheetPart);
        protected IExcelTableSheetDataSource SheetDataSource { get; }
        protected bool EnableAutoSizeColumns { get; }
        protected bool HideHeader { get; }
        /// <summary>
        /// Starts empty for each generator instance and is filled only while rows are written with
        /// EnableAutoSizeColumns set. Its keys and values are whatever
        /// Utilities.UpdateMaxCharacterWidthPerColumn records.
        /// </summary>
        protected Dictionary<int, int> ColumnWidths { get; }

        protected ExcelSheetGeneratorBase(string sheetName, IExcelTableSheetDataSource sheetDataSource, bool enableAutoSizeColumns, bool hideHeader = false)
        {
            ValidationHelper.ValidateNullOrWhiteSpaceString(sheetName, nameof(sheetName));
            ValidationHelper.ValidateNullObject(sheetDataSource, nameof(sheetDataSource));

            this.sheetName = sheetName;
            SheetDataSource = sheetDataSource;
            EnableAutoSizeColumns = enableAutoSizeColumns;
            HideHeader = hideHeader;
            ColumnWidths = new Dictionary<int, int>();
        }

        /// <summary>
        /// Reads the name, the auto-size flag and the hidden-header flag from the data source
        /// itself. The name is checked only after it has been read, so a blank name returned by the
        /// source fails here.
        /// </summary>
        protected ExcelSheetGeneratorBase(IExcelSheetDataSource sheetDataSource)
        {
            ValidationHelper.ValidateNullObject(sheetDataSource, nameof(sheetDataSource));
            SheetDataSource = sheetDataSource;
            sheetName = sheetDataSource.GetSheetName();

            ValidationHelper.ValidateNullOrWhiteSpaceString(sheetName, nameof(sheetName));
            EnableAutoSizeColumns = sheetDataSource.AreColumnsAutosized();
            HideHeader = sheetDataSource.IsHeaderHidden();
            ColumnWidths = new Dictionary<int, int>();
        }

        public string GetSheetName() => sheetName;

        protected void WriteColumns(OpenXmlWriter writer)
        {
            ValidationHelper.ValidateNullObject(writer, nameof(writer));

            var columns = new Columns();
            // SpreadsheetML column indexes are 1-based, and each Column element covers exactly one
            // column because Min equals Max. For example, the third data-source column becomes Min
            // = Max = 3.
            var currentColumnIndex = 1U;
            foreach (var column in SheetDataSource.GetColumns())
            {
                var openXmlColumn = new Column { Min = currentColumnIndex, Max = currentColumnIndex, Width = column.Width, CustomWidth = true };
                columns.Append(openXmlColumn);
                currentColumnIndex++;
            }

            writer.WriteElement(columns);
        }

        protected uint WriteSheetData(OpenXmlWriter writer)
        {
            ValidationHelper.ValidateNullObject(writer, nameof(writer));

            writer.WriteStartElement(new SheetData());
            var rowsCount = WriteRows(writer);
            writer.WriteEndElement();
            return rowsCount;
        }

        protected virtual uint WriteRows(OpenXmlWriter writer)
        {
            ValidationHelper.ValidateNullObject(writer, nameof(writer));

            // rowIndex starts at 1 and is incremented after each row, so the returned value is one
            // more than the number of data rows: three data rows return 4. In a subclass that
            // writes the header first, this equals the header plus the data rows.
            var rowIndex = 1U;
            foreach (var row in SheetDataSource.GetRows())
            {
                WriteRow(writer, row);
                if (EnableAutoSizeColumns)
                    Utilities.UpdateMaxCharacterWidthPerColumn(ColumnWidths, row);

                rowIndex++;
            }

            return rowIndex;
        }

        protected virtual void WriteHeaders(OpenXmlWriter writer)
        {
            // SetHeaderColumnStyles has already opened the header Row element. The cells are
            // written into it here, and the WriteEndElement below closes it, so the two methods
            // only work as a pair.
            var headerRow = SetHeaderColumnStyles(writer);

            if (EnableAutoSizeColumns)
                Utilities.UpdateMaxCharacterWidthPerColumn(ColumnWidths, headerRow);

            foreach (var headerCell in headerRow)
                writer.WriteElement(headerCell);

            writer.WriteEndElement();
        }

        private IEnumerable<Cell> SetHeaderColumnStyles(OpenXmlWriter writer)
        {
            var cells = new List<Cell>();
            // The header row is always written; HideHeader only marks it hidden.
            var openXmlRow = new Row { Hidden = HideHeader };
            writer.WriteStartElement(openXmlRow);

            foreach (var dataSourceColumn in SheetDataSource.GetColumns())
                cells.Add(new Cell { CellValue = new CellValue(dataSourceColumn.Text), DataType = CellValues.String, StyleIndex = dataSourceColumn.HeaderStyleIndex });

            return cells;
        }

        private static void WriteRow(OpenXmlWriter writer, IEnumerable<Cell> row)
        {
            // No explicit row index is set, so rows appear in the order the data source yields
            // them.
            writer.WriteStartElement(new Row());

            foreach (var cell in row)
                writer.WriteElement(cell);

            writer.WriteEndElement();
        }
    }
}
