using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Wmi.Contracts;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.Infrastructure;
using Newtonsoft.Json.Linq;

namespace GartaTro.SyvoVel.Tests
{
    /// <summary>
    /// Test connector factory: every target answers WQL queries with the test's records (an
    /// unknown query answers an empty array). WMI itself cannot run here.
    /// </summary>
    public class FixtureWmiConnectors : IWmiConnectorFactory, IWmiConnector
    {
        private readonly Dictionary<string, JArray> _records;

        public FixtureWmiConnectors(Dictionary<string, JArray> records) => _records = records;

        public IWmiConnector CreateConnector(string targetServer, string username, SecureString password) => this;

        public Task<JArray> Query(string scope, string queryString, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false) =>
            Task.FromResult(_records.TryGetValue(queryString, out var records) ? (JArray)records.DeepClone() : new JArray());

        public Task<JArray> Query(string scope, string queryString, uint maxRecords, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false) =>
            Query(scope, queryString, progress, cancellationToken, optional);

        public async Task<JToken> QueryOne(string scope, string queryString, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false) =>
            (await Query(scope, queryString, progress, cancellationToken, optional)).FirstOrDefault();

        public Task<JArray> QueryValues(string scope, string queryString, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false) => throw new NotSupportedException();
        public Task<JArray> QueryValues(string scope, string queryString, uint maxRecords, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false) => throw new NotSupportedException();
        public Task<JToken> QueryValue(string scope, string queryString, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false) => throw new NotSupportedException();
        public Task<IEnumerable<WmiAppInformation>> GetRegistryValues(string scope, string subKeyName, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string[] ignore = null, uint maxRecords = uint.MaxValue) => throw new NotSupportedException();
        public Task<JArray> GetVmSummaryInformationAsync(string scope, string vmName, uint[] requestedInformation, uint maxRecords, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false) => throw new NotSupportedException();
        public Task<JArray> GetVmStorageStateAsync(string scope, string vmName, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false) => throw new NotSupportedException();
    }
}
