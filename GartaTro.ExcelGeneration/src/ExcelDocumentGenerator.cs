/*
 * Assembles an xlsx workbook in a caller-supplied stream from an ordered list of sheet generators
 * and one stylesheet generator. Callers register generators with AddSheetGenerator and
 * SetStyleSheetGenerator, then call Generate, and registration order becomes tab order. Generate
 * can first prepend an index sheet. It then builds the workbook's Sheets list, asks each sheet
 * generator to fill its own worksheet part, and finally asks the stylesheet generator to fill the
 * styles part. Sheet entries and worksheet parts are linked by the relationship id "sheet_" plus
 * the sheet name stripped of non-alphanumerics, so sheet names must stay distinct after that
 * stripping.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Helpers;
using GartaTro.ExcelGeneration.Interfaces;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.ExcelGeneration
{
    public class ExcelDocumentGenerator : IExcelDocumentGenerator
    {
        /// <summary>
        /// List position sets both the tab order and the 1-based sheet index passed to each
        /// generator.
        /// </summary>
        private readonly List<IExcelSheetGenerator> sheetGenerators;
        /// <summary>
        /// Must be set before Generate, because FillWorkbookStylesheet calls it without checking.
        /// </summary>
        private IExcelStylesheetGenerator styleSheetGenerator;

        public ExcelDocumentGenerator()
        {
            sheetGenerators = new List<IExcelSheetGenerator>();
        }

        public void AddSheetGenerator(IExcelSheetGenerator sheetGenerator)
        {
            ValidationHelper.ValidateNullObject(sheetGenerator, nameof(sheetGenerator));

            sheetGenerators.Add(sheetGenerator);
        }

        public void SetStyleSheetGenerator(IExcelStylesheetGenerator stylesheetGenerator)
        {
            ValidationHelper.ValidateNullObject(stylesheetGenerator, nameof(stylesheetGenerator));

            styleSheetGenerator = stylesheetGenerator;
        }

        public void Generate(Stream stream, bool withIndexPage = false)
        {
            ValidationHelper.ValidateNullObject(stream, nameof(stream));

            // Runs before the document is created, so the index generator is already in the list
            // when sheets are numbered and written.
            if (withIndexPage)
                AddIndexSheetGenerator();

            // Disposing the document at the end of this block writes the package out to the
            // stream.
            using (var document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = CreateWorkBook();

                FillWorkbookSheets(workbookPart);
                FillWorkbookStylesheet(workbookPart);
            }
        }

        /// <summary>
        /// Reads the names of the sheets registered so far, so the index never lists itself. For
        /// example, a sheet named My Data yields the link target 'My Data'!A1, quoted so that names
        /// with spaces resolve.
        /// </summary>
        private void AddIndexSheetGenerator()
        {
            var indexCells = new List<ExcelIndexCell>();
            for (var i = 0; i < sheetGenerators.Count; i++)
            {
                var sheetName = sheetGenerators[i].GetSheetName();
                var indexCell = new ExcelIndexCell
                {
                    Value = sheetName,
                    SheetReference = "'" + sheetName + "'!A1"
                };
                indexCells.Add(indexCell);
            }

            var indexSheet = new ExcelIndexSheetGenerator("Index", indexCells, "Tables");

            // Inserting at position 0 makes Index the first tab and raises every other sheet's
            // index by one.
            sheetGenerators.Insert(0, indexSheet);
        }

        private Workbook CreateWorkBook()
        {
            var workbook = new Workbook();
            var sheets = CreateSheets();
            workbook.Append(sheets);

            return workbook;
        }

        private Sheets CreateSheets()
        {
            var sheets = new Sheets();

            // SheetId starts at 1 and follows list order, in step with the sheetIndex counter in
            // FillWorkbookSheets.
            var index = 1U;
            foreach (var sheetGenerator in sheetGenerators)
            {
                var sheet = new Sheet
                {
                    Id = "sheet_" + Utilities.GetValidId(sheetGenerator.GetSheetName()),
                    SheetId = index,
                    Name = sheetGenerator.GetSheetName()
                };
                sheets.Append(sheet);
                index++;
            }

            return sheets;
        }

        private void FillWorkbookSheets(WorkbookPart workbookPart)
        {
            var sheetIndex = 1U;
            foreach (var sheetGenerator in sheetGenerators)
            {
                // Must produce the same id as CreateSheets, so that each Sheet entry's Id points
                // at this part.
                var sheetId = "sheet_" + Utilities.GetValidId(sheetGenerator.GetSheetName());
                var worksheetPart = workbookPart.AddNewPart<WorksheetPart>(sheetId);

                sheetGenerator.Generate(sheetIndex, worksheetPart);

                sheetIndex++;
            }
        }

        private void FillWorkbookStylesheet(WorkbookPart workbookPart)
        {
            var stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
            styleSheetGenerator.Generate(stylesPart);
        }
    }
}
