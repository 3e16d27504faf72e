/*
 * Builds a two-column details worksheet in two passes. First it streams XML through an
 * OpenXmlWriter: column widths, then sheet data, then a merge over A1:B3. The sheet data holds
 * leading empty rows followed by one row per details entry, with a styled title cell and the
 * entry's own value cell. After the writer is disposed, it reopens the written worksheet as a DOM.
 * It then attaches a PNG header image anchored at the top-left cell through a new drawings part.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.ExcelGeneration.Extensions;
using GartaTro.ExcelGeneration.Helpers;
using GartaTro.ExcelGeneration.Interfaces;
using GartaTro.ExcelGeneration.Models;
using GartaTro.ExcelGeneration.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using A = DocumentFormat.OpenXml.Drawing;
using Xdr = DocumentFormat.OpenXml.Drawing.Spreadsheet;

namespace GartaTro.ExcelGeneration.Generators
{
    public sealed class ExcelDetailsSheetGenerator : IExcelSheetGenerator
    {
        private readonly string sheetName;
        /// <summary>
        /// Enumerated once, in WriteRows. Each entry becomes one sheet row.
        /// </summary>
        private readonly IEnumerable<ExcelDetailsRow> detailsRows;

        public ExcelDetailsSheetGenerator(string sheetName, IEnumerable<ExcelDetailsRow> detailsRows)
        {
            ValidationHelper.ValidateNullOrWhiteSpaceString(sheetName, nameof(sheetName));
            ValidationHelper.ValidateNullObject(detailsRows, nameof(detailsRows));

            this.sheetName = sheetName;
            this.detailsRows = detailsRows;
        }

        public string GetSheetName()
        {
            return sheetName;
        }

        /// <summary>
        /// The streamed children follow the schema order cols, sheetData, mergeCells. The image is
        /// added only after the writer is disposed, because WriteImage reads
        /// worksheetPart.Worksheet back and appends a drawing element after mergeCells.
        /// </summary>
        public void Generate(uint sheetIndex, WorksheetPart worksheetPart)
        {
            ValidationHelper.ValidateNullObject(worksheetPart, nameof(worksheetPart));
            using (var writer = OpenXmlWriter.Create(worksheetPart))
            {
                writer.WriteStartElement(new Worksheet());
                WriteColumns(writer);
                WriteSheetData(writer);
                WriteMergeCells(writer);
                writer.WriteEndElement();
            }

            WriteHeaderImage(worksheetPart);
        }

        private void WriteColumns(OpenXmlWriter writer)
        {
            // Widths are in character units: about 39.57 for column A and 46.66 for column B.
            // CustomWidth marks them as explicitly set.
            var columns = new Columns(new Column
            {
                Min = 1,
                Max = 1,
                Width = 39.5703125,
                CustomWidth = true
            });

            columns.Append(new Column
            {
                Min = 2,
                Max = 2,
                Width = 46.6640625,
                CustomWidth = true
            });

            writer.WriteElement(columns);
        }

        private void WriteRows(OpenXmlWriter writer)
        {
            // The extension writes the empty leading rows before any details row. These rows fall
            // inside the A1:B3 merge that the header image is anchored over.
            writer.WriteEmptyRows(3, 2);

            foreach (var detailsCell in detailsRows)
            {
                WriteRow(writer, detailsCell);
            }
        }

        /// <summary>
        /// Neither the row nor the cells carry an index or reference, so the title lands in column
        /// A and the model's prebuilt Value cell lands in column B of the next row.
        /// </summary>
        private static void WriteRow(OpenXmlWriter writer, ExcelDetailsRow detailsCell)
        {
            var titleCell = new Cell
            {
                CellValue = new CellValue(detailsCell.Title),
                DataType = CellValues.String,
                StyleIndex = 1
            };
            
            writer.WriteStartElement(new Row());
            writer.WriteElement(titleCell);
            writer.WriteElement(detailsCell.Value);
            writer.WriteEndElement();
        }

        private void WriteSheetData(OpenXmlWriter writer)
        {
            writer.WriteStartElement(new SheetData());
            WriteRows(writer);
            writer.WriteEndElement();
        }

        private void WriteMergeCells(OpenXmlWriter writer)
        {
            // Joins the first three rows across both columns into one block, which is where the
            // header image starts at A1.
            var mergedSheetReference = new MergeCell { Reference = new StringValue("A1:B3") };

            writer.WriteStartElement(new MergeCells());
            writer.WriteElement(mergedSheetReference);
            writer.WriteEndElement();
        }
        
        private void WriteHeaderImage(WorksheetPart worksheetPart)
        {
            // Position is set to the start so that FeedData copies the whole resource array. The
            // using block disposes the stream once the image part holds the data.
            var sheetHeaderImageStream = new MemoryStream(ExcelResources.DetailsHeader)
            {
                Position = 0
            };

            using (sheetHeaderImageStream)
            {
                WriteImage(worksheetPart, sheetHeaderImageStream, "DetailsHeader");
            }
        }

        private static void WriteImage(WorksheetPart worksheetPart, Stream imageStream, string imageName)
        {
            DrawingsPart drawingsPart;
            ImagePart imagePart;
            
            // Drawing ids start at 1 unless the drawing already has pictures.
            uint imageNumber = 1;
            
            // Each call adds a fresh drawings part and links it to the worksheet by relationship
            // id. A new part has no WorksheetDrawing yet, so the next check creates one.
            drawingsPart = worksheetPart.AddNewPart<DrawingsPart>();
            worksheetPart.Worksheet.Append(new Drawing { Id = worksheetPart.GetIdOfPart(drawingsPart) });

            if (drawingsPart.WorksheetDrawing == null)
            {
                drawingsPart.WorksheetDrawing = new Xdr.WorksheetDrawing();
            }

            Xdr.WorksheetDrawing worksheetDrawing = drawingsPart.WorksheetDrawing;

            imagePart = drawingsPart.AddImagePart(ImagePartType.Png);
            imagePart.FeedData(imageStream);

            // Keeps ids unique within the drawing by taking one above the highest existing id;
            // existing ids 1 and 4 give 5.
            if (worksheetDrawing.Descendants<Xdr.NonVisualDrawingProperties>().Any())
            {
                imageNumber = worksheetDrawing.Descendants<Xdr.NonVisualDrawingProperties>().Max(p => p.Id.Value) + 1;
            }

            // A one-cell anchor at column 0, row 0 with zero offsets pins the image to the
            // top-left of A1 with a fixed size. The size is in EMUs, 914400 per inch: 5915025 is
            // about 6.47 in wide and 538559 about 0.59 in tall. The shape transform repeats the
            // same extents, so the stretched picture fills the anchor exactly.
            var oneCellAnchor = new Xdr.OneCellAnchor(new Xdr.FromMarker
            {
                ColumnId = new Xdr.ColumnId(0.ToString(CultureInfo.InvariantCulture)),
                RowId = new Xdr.RowId(0.ToString(CultureInfo.InvariantCulture)),
                ColumnOffset = new Xdr.ColumnOffset(0.ToString(CultureInfo.InvariantCulture)),
                RowOffset = new Xdr.RowOffset(0.ToString(CultureInfo.InvariantCulture))
            },
            new Xdr.Extent() { Cx = 5915025, Cy = 538559 },
            new Xdr.Picture(
                new Xdr.NonVisualPictureProperties(
                    new Xdr.NonVisualDrawingProperties
                    {
                        Id = imageNumber,
                        Name = imageName
                    },
                    new Xdr.NonVisualPictureDrawingProperties(
                        new A.PictureLocks() { NoChangeAspect = true })),
                new Xdr.BlipFill(
                    new A.Blip
                    {
                        Embed = drawingsPart.GetIdOfPart(imagePart),
                        CompressionState = A.BlipCompressionValues.Print
                    },
                    new A.Stretch(
                        new A.FillRectangle())),
                new Xdr.ShapeProperties(
                    new A.Transform2D(
                        new A.Offset() { X = 0, Y = 0 },
                        new A.Extents() { Cx = 5915025, Cy = 538559 }),
                    new A.PresetGeometry
                    { Preset = A.ShapeTypeValues.Rectangle })
                ),
            new Xdr.ClientData());

            // Appending the anchor to the worksheet drawing is what places the picture on the
            // sheet.
            worksheetDrawing.Append(oneCellAnchor);
        }
    }
}
