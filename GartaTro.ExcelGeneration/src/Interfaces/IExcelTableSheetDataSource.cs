/*
 * Supplies column headers and rows of cells; in GenericDataSource each row yields one cell per
 * column, in the same order as GetColumns.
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
