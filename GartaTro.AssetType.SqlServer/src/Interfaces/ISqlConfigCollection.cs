/*
 * Reads SQL configuration asynchronously into string-to-string pairs, reporting progress as a
 * double and accepting a cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.SqlServer.Interfaces
{
    public interface ISqlConfigCollection
    {
        Task<Dictionary<string, string>> ReadSqlConfigDataAsync(
            IProgress<double> progress,
            CancellationToken cancellationToken);
    }
}
