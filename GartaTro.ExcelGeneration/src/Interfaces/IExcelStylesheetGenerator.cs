/*
 * Writes the workbook's stylesheet, whose cell formats the cells' StyleIndex values point to.
 */
using DocumentFormat.OpenXml.Packaging;

namespace GartaTro.ExcelGeneration.Interfaces
{
    public interface IExcelStylesheetGenerator
    {
        void Generate(WorkbookStylesPart styleSheetPart);
    }
}
