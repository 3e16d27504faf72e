/*
 * Adds the sheet name, header visibility and autosize flags to table data, which GenericDataSource
 * takes from SheetAttribute.
 */
using DocumentFormat.OpenXml.Spreadsheet;

namespace GartaTro.ExcelGeneration.Interfaces
{
    public interface IExcelSheetDataSource : IExcelTableSheetDataSource
    {
        string GetSheetName();

        bool IsHeaderHidden();

        bool AreColumnsAutosized();
    }
}
