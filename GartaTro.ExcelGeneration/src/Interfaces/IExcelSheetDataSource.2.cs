/*
 * Adds the sheet-level settings taken from SheetAttribute to a table source: name, header
 * visibility and autosizing.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.ExcelGeneration.Interfaces
{
    public interface IExcelSheetDataSource : IExcelTableSheetDataSource
    {
        string GetSheetName();
        bool IsHeaderHidden();
        bool AreColumnsAutosized();
    }
}
