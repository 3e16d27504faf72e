using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.SqlServer.Interfaces;
using GartaTro.AssetType.SqlServer.Models;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Session;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.SqlServer.Tests
{
    /// <summary>
    /// No SQL Server can be had here: the session discovers the SQL_SERVER asset type by its
    /// assembly, and its adaptor is put together as Make does, with the real readers but a query
    /// executor that answers each reader with the result the test makes (the readers' seam).
    /// </summary>
    public class SqlServerConfigGatherTests
    {
        /// <summary>Answers each reader with the test's result of that reader's type.</summary>
        private class ResultsExecutor : IWorkloadsSqlQueryExecutor
        {
            private readonly object[] _results;
            public ResultsExecutor(params object[] results) => _results = results;
            public Task<T> QueryAsync<T>(IWorkloadsSqlReader<T> workloadsReader) => Task.FromResult(_results.OfType<T>().Single());
        }

        private readonly CollectorSession _session = new CollectorSession(new MetaConfiguration());

        private WorkloadsSqlServerAsset Connect(IWorkloadsSqlQueryExecutor executor)
        {
            var assetType = (IAssetType)_session.GetAssetType("SQL_SERVER");
            var log = assetType.Session.Log;
            var collection = new SqlConfigCollection(log, new SqlInventoryReader(), new SqlSummaryReader(), executor, new SqlFilePathsReader());
            return new WorkloadsSqlServerAsset(assetType, JObject.FromObject(new { SqlServerConnectionOptions = new { DataSource = "127.0.0.1,1433" } }),
                new WorkloadsCollectionOrchestrator(log, collection), log);
        }

        [Fact]
        public async Task GatherConfig_WritesSummaryInventoryFilePathsAndMetadata()
        {
            var adaptor = Connect(new ResultsExecutor(
                new SqlServerConfigurationModel { MachineName = "SQL01", Instance = "PROD", Edition = "Enterprise Edition (64-bit)", ProductVersion = "15.0.4355.3" },
                new SqlServerInventoryModel { InventoryItems = { new SqlServerInventoryItemModel { DatabaseId = "5", DatabaseName = "Sales", DatabaseFileSizeMb = 2048.5m, RecoveryModel = "FULL" } } },
                new List<DatabaseFilePathModel> { new DatabaseFilePathModel { Database = "Sales", File = "Sales_log", Filepath = @"L:\Logs\Sales_log.ldf" } }));
            var output = Directory.CreateTempSubdirectory("sql-output").FullName;
            var files = await _session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = output }), CancellationToken.None);

            // As the program does: gather "config", hand the entries to the consumer, commit.
            foreach (var entry in await adaptor.Gather(" Config ", null, new Progress<double>(), CancellationToken.None))
                await files.Add(entry, CancellationToken.None);
            await files.CommitAsync(new Progress<IProgressDetails>(), CancellationToken.None, default);

            JToken Read(string name) => JToken.Parse(File.ReadAllText(Directory.GetFiles(output, name, SearchOption.AllDirectories).Single()));
            Assert.Equal("SQL01", (string)Read("summary.json.gz")["MachineName"]);
            Assert.Equal("15.0.4355.3", (string)Read("summary.json.gz")["ProductVersion"]);
            var database = Read("inventory.json.gz")["InventoryItems"].Single();
            Assert.Equal("Sales", (string)database["DatabaseName"]);
            Assert.Equal(2048.5m, (decimal)database["DatabaseFileSizeMb"]);
            Assert.Equal(@"L:\Logs\Sales_log.ldf", (string)Read("filepaths.json.gz").Single()["Filepath"]);
            Assert.False((bool)Read("metadata.json.gz")["HasParentCollection"]);
            Assert.Equal(Guid.Empty, (Guid)Read("metadata.json.gz")["ServerUuid"]);

            Directory.Delete(output, true);
        }

        [Fact]
        public async Task Gather_OtherThanConfig_IsRefused()
        {
            var adaptor = Connect(new ResultsExecutor());

            await Assert.ThrowsAsync<InvalidOperationException>(() => adaptor.Gather("performance", null, new Progress<double>(), CancellationToken.None));
        }

        [Fact]
        public async Task Session_MakesTheSqlServerAdaptorFromItsJsonConfig_AndRefusesATimeoutOfZero()
        {
            var config = JObject.FromObject(new { SqlServerConnectionOptions = new { DataSource = "127.0.0.1,1433", UseSqlAuthentication = true, Username = "sa", Password = "pw" } });

            Assert.IsType<WorkloadsSqlServerAsset>(await _session.MakeAssetConnection("SQL_SERVER", config, new Progress<double>(), CancellationToken.None));

            config["SqlServerConnectionOptions"]["ConnectTimeout"] = 0;
            await Assert.ThrowsAsync<ArgumentException>(() => _session.MakeAssetConnection("SQL_SERVER", config, new Progress<double>(), CancellationToken.None));
        }
    }
}
