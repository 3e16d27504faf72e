/*
 * Writes an index sheet: an empty first row, a title at B2, then one row per entry starting at B3.
 * Each entry cell is styled and turned into a hyperlink to the entry's sheet reference. Every used
 * row from 2 onward is merged across B to E. The entries are enumerated separately when counting
 * merges, writing rows and writing links, so each pass must yield the same items in the same order
 * for the numbering to line up.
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
    public class ExcelIndexSheetGenerator : IExcelSheetGenerator
    {
        private readonly string sheetName;
        private readonly string indexTitle;
        private readonly IEnumerable<ExcelIndexCell> excelIndexCells;
        
        /// <summary>
        /// Only sheetName and excelIndexCells are validated; the title defaults to "Tables" and is
        /// stored as given.
        /// </summary>
        public ExcelIndexSheetGenerator(string sheetName, IEnumerable<ExcelIndexCell> excelIndexCells, string title = "Tables")
        {
            ValidationHelper.ValidateNullOrWhiteSpaceString(sheetName, nameof(sheetName));
            ValidationHelper.ValidateNullObject(excelIndexCells, nameof(excelIndexCells));

            this.sheetName = sheetName;
            this.excelIndexCells = excelIndexCells;
            this.indexTitle = title;
        }

        /// <summary>
        /// Children are streamed in the schema order sheetData, mergeCells, hyperlinks, which the
        /// file format requires.
        /// </summary>
        public void Generate(uint sheetIndex, WorksheetPart worksheetPart)
        {
            ValidationHelper.ValidateNullObject(worksheetPart, nameof(worksheetPart));
            using (var writer = OpenXmlWriter.Create(worksheetPart))
            {
                var worksheet = new Worksheet();
                writer.WriteStartElement(worksheet);
                WriteSheetData(writer);
                WriteMergeCells(writer);
                WriteHyperLinks(writer);
                writer.WriteEndElement();
            }
        }

        public string GetSheetName()
        {
            return sheetName;
        }

        private void WriteSheetData(OpenXmlWriter writer)
        {
            writer.WriteStartElement(new SheetData());
            WriteRows(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// With two entries, i runs 2, 3, 4 giving B2:E2, B3:E3 and B4:E4. These cover the title
        /// row plus one row per entry. With no entries, only the title row is merged.
        /// </summary>
        private void WriteMergeCells(OpenXmlWriter writer)
        {
            writer.WriteStartElement(new MergeCells());

            for (int i = 2; i < excelIndexCells.Count() + 3; i++)
            {
                var merge = new MergeCell() { Reference = new StringValue(string.Format("B{0}:E{1}", i, i)) };
                writer.WriteElement(merge);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Link references start at row 3 to match the cells from WriteRows. Location points inside
        /// the workbook to the entry's sheet reference, and Display shows the entry's text.
        /// </summary>
        private void WriteHyperLinks(OpenXmlWriter writer)
        {
            writer.WriteStartElement(new Hyperlinks());
            int rowIndex = 3;
            foreach (var cell in excelIndexCells)
            {
                var link = new Hyperlink()
                {
                    Display = cell.Value,
                    Reference = new StringValue(string.Format("B{0}", rowIndex++)),
                    Location = new StringValue(cell.SheetReference)
                };
                writer.WriteElement(link);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Rows carry no RowIndex, so their position is implied by order: the empty row is row 1,
        /// the title row 2, and entries follow from 3. The B-column references must agree with that
        /// order.
        /// </summary>
        private void WriteRows(OpenXmlWriter writer)
        {
            WriteEmptyRow(writer);
            WriteTitleRow(writer);

            int rowIndex = 3;
            foreach (var cell in excelIndexCells)
            {
                // Entry cells use style index 19.
                var textCell = new Cell
                {
                    CellValue = new CellValue(cell.Value),
                    StyleIndex = 19,
                    DataType = CellValues.String,
                    CellReference = new StringValue(string.Format("B{0}", rowIndex++))
                };

                WriteRow(writer, textCell);
            }
        }

        private static void WriteRow(OpenXmlWriter writer, Cell cell)
        {
            writer.WriteStartElement(new Row());
            writer.WriteElement(cell);
            writer.WriteEndElement();
        }

        private static void WriteEmptyRow(OpenXmlWriter writer)
        {
            writer.WriteStartElement(new Row());
            writer.WriteEndElement();
        }

        /// <summary>
        /// The title uses the default style index 0 and sits at B2, the second written row.
        /// </summary>
        private void WriteTitleRow(OpenXmlWriter writer)
        {
            var titleCell = new Cell
            {
                CellValue = new CellValue(indexTitle),
                StyleIndex = 0,
                DataType = CellValues.String,
                CellReference = new StringValue("B2")
            };

            WriteRow(writer, titleCell);
        }
    }
}
