/*
 * Offers two connection checks that signal success only by not throwing. The SQL check builds a
 * fresh SqlConnectionTester from the given options and returns its task, which reports progress
 * while probing the server. The WMI check reads disk activity once with the given WMI options.
 */
using System;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using Collector.Common.Interfaces;
using Collector.Next;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Interfaces;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Performance;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads
{
    public class ConnectionTester : IConnectionTester
    {
        private readonly ITrace _logger;
        public ConnectionTester(ITrace logger)
        {
            logger.NotNull(nameof(logger));
            _logger = logger;
        }

        public Task TestSqlConnection(SqlServerConnectionOptions connectionOptions, IProgress<double> progress, CancellationToken cancellationToken)
        {
            // Only progress is checked here; connectionOptions is checked by the tester's
            // constructors.
            progress.NotNull(nameof(progress));
            
            var tester = new SqlConnectionTester(_logger, connectionOptions);
            return tester.TestConnection(progress, cancellationToken);
        }

        public void TestWmiConnection(WmiConnectionOptions wmiConfig)
        {
            var collector = new WmiDiskActivityReader(wmiConfig);
            collector.ReadDiskActivityInfo();
        }
    }
}
