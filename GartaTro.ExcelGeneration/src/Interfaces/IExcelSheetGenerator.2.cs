/*
 * Contract for code that fills one worksheet part, given its sheet index.
 */
using DocumentFormat.OpenXml.Packaging;

namespace GartaTro.ExcelGeneration.Interfaces
{
    public interface IExcelSheetGenerator
    {
        string GetSheetName();
        void Generate(uint sheetIndex, WorksheetPart worksheetPart);
    }

}
