/*
 * Writes a placeholder sheet holding a single text message in its first cell, then merges a
 * configurable range so the message can span several cells. Everything is streamed through an
 * OpenXmlWriter in schema order: sheet data first, merge cells after it.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.ExcelGeneration.Helpers;
using GartaTro.ExcelGeneration.Interfaces;
using System;

namespace GartaTro.ExcelGeneration.Generators
{
    public class ExcelEmptySheetGenerator : IExcelSheetGenerator
    {
        private readonly string sheetName;
        private readonly string emptyText;
        private readonly string range;

        /// <summary>
        /// All three arguments are rejected when null or whitespace. The range defaults to A1:A1, a
        /// merge covering just the one cell.
        /// </summary>
        public ExcelEmptySheetGenerator(string sheetName, string emptyText, string range = "A1:A1")
        {
            ValidationHelper.ValidateNullOrWhiteSpaceString(sheetName, nameof(sheetName));
            ValidationHelper.ValidateNullOrWhiteSpaceString(emptyText, nameof(emptyText));
            ValidationHelper.ValidateNullOrWhiteSpaceString(range, nameof(range));

            this.sheetName = sheetName;
            this.emptyText = emptyText;
            this.range = range;
        }

        /// <summary>
        /// SheetData must be closed before MergeCells opens, because the schema requires that order
        /// inside a worksheet.
        /// </summary>
        public void Generate(uint sheetIndex, WorksheetPart worksheetPart)
        {
            ValidationHelper.ValidateNullObject(worksheetPart, nameof(worksheetPart));
            using (var writer = OpenXmlWriter.Create(worksheetPart))
            {
                writer.WriteStartElement(new Worksheet());
                writer.WriteStartElement(new SheetData());
                WriteRows(writer);
                writer.WriteEndElement();
                WriteMergeCells(writer);
                writer.WriteEndElement();
            }
        }
        
        public string GetSheetName()
        {
            return sheetName;
        }

        /// <summary>
        /// The cell has no reference and the row no index, so the message lands in A1 as a plain
        /// string.
        /// </summary>
        private void WriteRows(OpenXmlWriter writer)
        {
            writer.WriteStartElement(new Row());
            var textCell = new Cell
            {
                CellValue = new CellValue(emptyText),
                DataType = CellValues.String
            };

            writer.WriteElement(textCell);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Exactly one merge is written, over the configured range, and the range text is written
        /// as given.
        /// </summary>
        private void WriteMergeCells(OpenXmlWriter writer)
        {
            writer.WriteStartElement(new MergeCells());
            var mergedSheetReference = new MergeCell { Reference = new StringValue(range) };
            writer.WriteElement(mergedSheetReference);
            writer.WriteEndElement();
        }
    }
}
