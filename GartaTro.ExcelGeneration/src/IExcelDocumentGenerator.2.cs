/*
 * Contract for assembling a workbook from registered sheet generators and a stylesheet generator,
 * then writing it to a stream.
 */
using System.IO;
using GartaTro.ExcelGeneration.Interfaces;

namespace GartaTro.ExcelGeneration
{
    public interface IExcelDocumentGenerator
    {
        void AddSheetGenerator(IExcelSheetGenerator sheetGenerator);
        void Generate(Stream stream, bool withIndexPage = false);
        void SetStyleSheetGenerator(IExcelStylesheetGenerator stylesheetGenerator);
    }
}
