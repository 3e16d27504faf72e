/*
 * Generic source supplying the rows of type T for a spreadsheet.
 */
using System.Collections.Generic;

namespace GartaTro.AssetType.Azure.Interfaces
{
    public interface IExcelSheetDataSource<T>
    {
        IList<T> GetRows();
    }
}
