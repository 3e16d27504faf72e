using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using GartaTro.AssetType.SqlServer.SyvoVel;
using GartaTro.AssetType.SqlServer.WmiHelper;
using GartaTro.AssetType.SqlServer.WmiHelper.Models.Performance;
using GartaTro.Collector.Common.Trace;
using Xunit;

namespace GartaTro.AssetType.SqlServer.Tests
{
    /// <summary>
    /// No WMI can be had here: the searcher answers the lock counter class as a server does, one
    /// row per lock resource type and one '_Total' row, filtered by the query's name condition.
    /// </summary>
    public class PerformanceDataWmiHandlerTests
    {
        private class LockRowsSearcher : IWMISearcher
        {
            private static readonly (string Name, Locks Row)[] Rows =
            {
                ("Database", new Locks { LockWaitsPersec = 1, LockRequestsPersec = 30, LockWaitTimeMs = 4, NumberofDeadlocksPersec = 0 }),
                ("Page", new Locks { LockWaitsPersec = 6, LockRequestsPersec = 70, LockWaitTimeMs = 90, NumberofDeadlocksPersec = 1 }),
                ("_Total", new Locks { LockWaitsPersec = 7, LockRequestsPersec = 100, LockWaitTimeMs = 94, NumberofDeadlocksPersec = 1 }),
            };

            public ManagementScope Scope { get; set; }

            public Task<T> QueryFirstOrDefaultAsync<T>(string query)
            {
                if (typeof(T) != typeof(Locks))
                    return Task.FromResult(default(T));
                var rows = query.Contains("name<>'_Total'") ? Rows.Where(r => r.Name != "_Total")
                    : query.Contains("name='_Total'") ? Rows.Where(r => r.Name == "_Total") : Rows;
                return Task.FromResult((T)(object)rows.First().Row);
            }

            public Task<IEnumerable<object>> QueryAsync(string query) => throw new NotSupportedException();
            public IEnumerable<object> Query(string query) => throw new NotSupportedException();
            public Task<IEnumerable<T>> QueryAsync<T>() => throw new NotSupportedException();
            public IEnumerable<T> Query<T>() => throw new NotSupportedException();
            public Task<T> QueryFirstOrDefaultAsync<T>() => throw new NotSupportedException();
            public T QueryFirstOrDefault<T>() => throw new NotSupportedException();
            public T QueryFirstOrDefault<T>(string query) => throw new NotSupportedException();
            public Task<IEnumerable<T>> QueryAsync<T>(string query) => throw new NotSupportedException();
            public IEnumerable<T> Query<T>(string query) => throw new NotSupportedException();
            public IEnumerable<string> GetNamespaces() => throw new NotSupportedException();
        }

        [Fact]
        public async Task Sample_ReportsTheInstanceTotalOfTheLockCounters()
        {
            var sample = await new PerformanceDataWmiHandler(new LockRowsSearcher(), new VoidLogger()).HandlePerformanceDataWmi("MSSQLSERVER");

            Assert.Equal(7UL, sample.LockWaitsPerSecond);
            Assert.Equal(100UL, sample.LockRequestsPerSecond);
            Assert.Equal(94UL, sample.LockWaitTimeMs);
            Assert.Equal(1UL, sample.NumberOfDeadlocksPerSecond);
        }
    }
}
