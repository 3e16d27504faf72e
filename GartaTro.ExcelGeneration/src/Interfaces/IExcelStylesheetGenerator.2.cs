/*
 * Contract for code that writes the workbook's stylesheet part.
 */
using DocumentFormat.OpenXml.Packaging;

namespace GartaTro.ExcelGeneration.Interfaces
{
    public interface IExcelStylesheetGenerator
    {
        void Generate(WorkbookStylesPart styleSheetPart);
    }
}
