/*
 * Fills one worksheet part with its content, and GetSheetName gives the name the sheet is listed
 * under.
 */
using DocumentFormat.OpenXml.Packaging;

namespace GartaTro.ExcelGeneration.Interfaces
{
    public interface IExcelSheetGenerator
    {
        void Generate(uint sheetIndex, WorksheetPart worksheetPart);

        string GetSheetName();
    }
}
