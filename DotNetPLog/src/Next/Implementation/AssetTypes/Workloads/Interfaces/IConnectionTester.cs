/*
 * Declares connection checks for the workloads collector: an asynchronous SQL Server test that
 * takes a progress reporter and cancellation token, and a synchronous WMI test.
 */
using System.Threading;
using System.Threading.Tasks;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Performance;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.Interfaces
{
    public interface IConnectionTester
    {
        Task TestSqlConnection(SqlServerConnectionOptions connectionOptions, System.IProgress<double> progress, CancellationToken cancellationToken);

        void TestWmiConnection(WmiConnectionOptions wmiConfig);
    }
}
