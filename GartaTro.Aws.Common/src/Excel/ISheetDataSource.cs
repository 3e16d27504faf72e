/*
 * Contract for producing one sheet's typed rows from an AwsRoot.
 */
using GartaTro.Aws.Common.Models;

using System.Collections.Generic;

namespace GartaTro.Aws.Common.Excel
{
    public interface ISheetDataSource<T>
    {
        IList<T> GetRows(AwsRoot awsRoot);
    }
}
