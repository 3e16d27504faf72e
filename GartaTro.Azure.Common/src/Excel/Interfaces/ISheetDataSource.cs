/*
 * Contract for producing the typed rows of type T from one AzureRoot.
 */
using GartaTro.Azure.Common.Models;
using System.Collections.Generic;

namespace GartaTro.Azure.Common.Excel.Interfaces
{
    public interface ISheetDataSource<T>
    {
        IList<T> GetRows(AzureRoot azureRoot);
    }
}
