using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Wmi.Contracts;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json.Linq;

namespace GartaTro.AssetType.Wmi.Tests
{
    /// <summary>
    /// Test connector answering from a fixture file: WQL text -> records ("queries"), uninstall key
    /// -> applications ("registry"), VM name -> summary records ("vmSummary"), storage query ->
    /// disk states ("vmStorageState"). An unknown query answers null, as the connector does for a
    /// failed optional query.
    /// </summary>
    public class FixtureWmiConnector : IWmiConnector
    {
        private readonly JObject _fixture;

        public FixtureWmiConnector(JObject fixture) => _fixture = fixture;

        public List<(string Scope, string Query, uint MaxRecords)> Queries { get; } = new();

        private JArray Records(string section, string key) => (JArray)_fixture[section]?[key]?.DeepClone();

        public Task<JArray> Query(string scope, string queryString, uint maxRecords, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false)
        {
            Queries.Add((scope, queryString, maxRecords));
            return Task.FromResult(Records("queries", queryString));
        }

        public Task<JArray> Query(string scope, string queryString, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false) =>
            Query(scope, queryString, uint.MaxValue, progress, cancellationToken, optional);

        public async Task<JToken> QueryOne(string scope, string queryString, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false) =>
            (await Query(scope, queryString, 1, progress, cancellationToken, optional))?.FirstOrDefault();

        public async Task<JArray> QueryValues(string scope, string queryString, uint maxRecords, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false) =>
            new JArray((await Query(scope, queryString, maxRecords, progress, cancellationToken, optional) ?? new JArray()).Select(r => r.First?.First));

        public Task<JArray> QueryValues(string scope, string queryString, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false) =>
            QueryValues(scope, queryString, uint.MaxValue, progress, cancellationToken, optional);

        public async Task<JToken> QueryValue(string scope, string queryString, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false) =>
            (await QueryValues(scope, queryString, 1, progress, cancellationToken, optional)).FirstOrDefault();

        public Task<IEnumerable<WmiAppInformation>> GetRegistryValues(string scope, string subKeyName, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string[] ignore = null, uint maxRecords = uint.MaxValue) =>
            Task.FromResult((Records("registry", subKeyName) ?? new JArray()).Select(a => new WmiAppInformation((string)a["Name"], (string)a["Version"])));

        public Task<JArray> GetVmSummaryInformationAsync(string scope, string vmName, uint[] requestedInformation, uint maxRecords, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false) =>
            Task.FromResult(Records("vmSummary", vmName));

        public Task<JArray> GetVmStorageStateAsync(string scope, string vmName, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false) =>
            Task.FromResult(Records("vmStorageState", vmName));
    }
}
