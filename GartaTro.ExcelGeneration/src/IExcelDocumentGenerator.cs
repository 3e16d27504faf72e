/*
 * Collects sheet generators and a stylesheet generator, then writes the whole workbook into the
 * given stream, optionally with an index page.
 */
using System.IO;
using GartaTro.ExcelGeneration.Interfaces;

namespace GartaTro.ExcelGeneration
{
    public interface IExcelDocumentGenerator
    {
        void AddSheetGenerator(IExcelSheetGenerator sheetGenerator);

        void SetStyleSheetGenerator(IExcelStylesheetGenerator stylesheetGenerator);

        void Generate(Stream stream, bool withIndexPage = false);
    }
}
