/*
 * Supplies header column descriptions and rows of ready-built Open XML cells for one table-style
 * sheet.
 */
using System.Collections.Generic;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.ExcelGeneration.Interfaces
{
    public interface IExcelTableSheetDataSource
    {
        IEnumerable<IEnumerable<Cell>> GetRows();
        IEnumerable<ExcelTableColumn> GetColumns();
    }
}
