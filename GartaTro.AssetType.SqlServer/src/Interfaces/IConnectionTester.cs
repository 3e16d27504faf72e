/*
 * Declares two connection tests: the SQL one is asynchronous, reports progress and takes a
 * cancellation token, while the WMI one runs synchronously.
 */
using GartaTro.AssetType.SqlServer.Performance;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.SqlServer.Interfaces
{
    public interface IConnectionTester
    {
        Task TestSqlConnection(
            SqlServerConnectionOptions connectionOptions,
            IProgress<double> progress,
            CancellationToken cancellationToken);

        void TestWmiConnection(WmiConnectionOptions wmiConfig);
    }
}
