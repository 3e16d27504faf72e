/*
 * Streams a two-column worksheet in which each detail row becomes a title cell on the left and its
 * prepared value cell on the right. Generate opens a Worksheet element, writes the column widths,
 * then writes a SheetData holding an optional header row followed by one row per details entry.
 * The widths, header text and title style are fixed at construction. Nothing is buffered: every
 * element goes straight through the OpenXmlWriter in schema order, so the columns must come before
 * the sheet data.
 */
using System;
using System.Collections.Generic;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.ExcelGeneration.Helpers;
using GartaTro.ExcelGeneration.Interfaces;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.ExcelGeneration.Generators.SheetGenerators
{
    public class ExcelHorizontalRowsSheetGenerator : IExcelSheetGenerator
    {
        private readonly string sheetName;
        private readonly IEnumerable<ExcelDetailsRow> detailsRows;
        private readonly double titleColumnWidth;
        private readonly double valueColumnWidth;
        private readonly string titleColumnHeader;
        private readonly uint titleCellStyleIndex;


        /// <summary>
        /// Uses preset widths, no header row and title style index 1; only the name and the rows
        /// are passed to ValidationHelper.
        /// </summary>
        public ExcelHorizontalRowsSheetGenerator(string sheetName, IEnumerable<ExcelDetailsRow> detailsRows)
        {
            ValidationHelper.ValidateNullOrWhiteSpaceString(sheetName, nameof(sheetName));
            ValidationHelper.ValidateNullObject(detailsRows, nameof(detailsRows));
            this.sheetName = sheetName;
            this.detailsRows = detailsRows;
            this.titleColumnWidth = 39.5703125;
            this.valueColumnWidth = 46.6640625;
            this.titleColumnHeader = null;
            this.titleCellStyleIndex = 1;
        }

        /// <summary>
        /// Lets the caller set both widths, an optional header and the title style; the widths also
        /// go through ValidationHelper.ValidateDoubleLessThanOne before any field is set.
        /// </summary>
        public ExcelHorizontalRowsSheetGenerator(string sheetName, IEnumerable<ExcelDetailsRow> detailsRows, double titleColumnWidth, double valueColumnWidth, string titleColumnHeader = null, uint titleCellStyleIndex = 1)
        {
            ValidationHelper.ValidateNullOrWhiteSpaceString(sheetName, nameof(sheetName));
            ValidationHelper.ValidateNullObject(detailsRows, nameof(detailsRows));
            ValidationHelper.ValidateDoubleLessThanOne(titleColumnWidth, nameof(titleColumnWidth));
            ValidationHelper.ValidateDoubleLessThanOne(valueColumnWidth, nameof(valueColumnWidth));
            this.sheetName = sheetName;
            this.detailsRows = detailsRows;
            this.titleColumnWidth = titleColumnWidth;
            this.valueColumnWidth = valueColumnWidth;
            this.titleColumnHeader = titleColumnHeader;
            this.titleCellStyleIndex = titleCellStyleIndex;
        }

        public string GetSheetName()
        {
            return this.sheetName;
        }

        /// <summary>
        /// Writes the whole worksheet in one pass; disposing the writer at the end of the using
        /// block finishes the part.
        /// </summary>
        public void Generate(uint sheetIndex, WorksheetPart worksheetPart)
        {
            ValidationHelper.ValidateNullObject(worksheetPart, nameof(worksheetPart));
            using (var writer = OpenXmlWriter.Create(worksheetPart))
            {
                // Elements nest by start/end pairs, so each WriteStartElement here must be closed
                // by a WriteEndElement in reverse order.
                writer.WriteStartElement(new Worksheet());

                this.WriteColumns(writer);
                this.WriteSheetData(writer);

                writer.WriteEndElement();
            }
        }

        private void WriteColumns(OpenXmlWriter writer)
        {
            // Each column gets its own Columns element; Min and Max of 1, then 2, target only the
            // first and then the second column, and CustomWidth makes the given width apply.
            writer.WriteElement(new Columns(
                new Column
                {
                    Min = 1,
                    Max = 1,
                    Width = this.titleColumnWidth,
                    CustomWidth = true
                }
            ));
            writer.WriteElement(new Columns(
                new Column
                {
                    Min = 2,
                    Max = 2,
                    Width = this.valueColumnWidth,
                    CustomWidth = true
                }
            ));
        }

        private void WriteRows(OpenXmlWriter writer)
        {
            // A header row is written only when the header text is neither null nor empty, and its
            // single cell always uses style index 1.
            if (!String.IsNullOrEmpty(titleColumnHeader))
            {
                writer.WriteStartElement(new Row());
                writer.WriteElement(new Cell()
                    {
                        CellValue = new CellValue(titleColumnHeader),
                        DataType = CellValues.String,
                        StyleIndex = 1
                    }
                );
                writer.WriteEndElement();
            }

            // The details sequence is enumerated here, during writing, so a deferred sequence is
            // evaluated once per Generate call.
            foreach (var row in this.detailsRows)
            {
                this.WriteRow(writer, row);
            }
        }

        /// <summary>
        /// Builds a two-cell row: the title as a string cell with the configured style, then the
        /// caller's Value cell written unchanged, so that cell's type and style come from the
        /// caller. No row index or cell reference is set, so position follows write order.
        /// </summary>
        private void WriteRow(OpenXmlWriter writer, ExcelDetailsRow detailsCell)
        {
            var titleCell = new Cell
            {
                CellValue = new CellValue(detailsCell.Title),
                DataType = CellValues.String,
                StyleIndex = titleCellStyleIndex
            };

            writer.WriteStartElement(new Row());
            writer.WriteElement(titleCell);
            writer.WriteElement(detailsCell.Value);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Wraps all rows in SheetData, which has to follow the Columns elements written before it.
        /// </summary>
        private void WriteSheetData(OpenXmlWriter writer)
        {
            writer.WriteStartElement(new SheetData());

            this.WriteRows(writer);

            writer.WriteEndElement();
        }
    }
}
