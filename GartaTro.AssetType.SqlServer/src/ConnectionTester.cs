/*
 * Checks whether configured endpoints can be reached. The SQL check builds a new
 * SqlConnectionTester on each call and returns its task. The WMI check reads disk activity once
 * and discards the result, so only an exception thrown by the read reports a failure.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.SqlServer.Interfaces;
using GartaTro.AssetType.SqlServer.Performance;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.AssetType.SqlServer
{
    public class ConnectionTester : IConnectionTester
    {
        private readonly ITrace _logger;

        public ConnectionTester(ITrace logger)
        {
            Enforce.NotNull(logger, nameof(logger));
            _logger = logger;
        }

        public Task TestSqlConnection(SqlServerConnectionOptions connectionOptions, IProgress<double> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(progress, nameof(progress));

            // A new tester is created on every call, so the options are turned into a connection
            // string each time and nothing is cached between tests.
            var sqlTester = new SqlConnectionTester(_logger, connectionOptions);

            return sqlTester.TestConnection(progress, cancellationToken);
        }

        public void TestWmiConnection(WmiConnectionOptions wmiConfig)
        {
            var wmiReader = new WmiDiskActivityReader(wmiConfig);
            
            wmiReader.ReadDiskActivityInfo();
        }
    }
}
