/*
 * Declares the asynchronous contract for running WMI queries against a scope and getting the
 * results back as Newtonsoft JSON, plus registry and virtual-machine lookups. Every method takes a
 * progress sink and a cancellation token. Multi-row calls return a JArray and single-row calls a
 * JToken. Most methods take an optional flag that defaults to false. Registry lookups instead
 * yield WmiAppInformation name and version pairs.
 */
using GartaTro.Collector.Common.Interfaces;
using GartaTro.AssetType.Wmi.DataModel;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Wmi.Contracts
{
    public interface IWmiConnector
    {
        Task<JToken> QueryOne(string scope, string queryString, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false);

        Task<JArray> Query(string scope, string queryString, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false);

        /// <summary>
        /// Same as the overload above, but caps the returned rows at maxRecords. WmiQuery carries
        /// this same scope, query and limit trio.
        /// </summary>
        Task<JArray> Query(string scope, string queryString, uint maxRecords, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false);

        Task<JArray> QueryValues(string scope, string queryString, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false);

        Task<JArray> QueryValues(string scope, string queryString, uint maxRecords, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false);

        Task<JToken> QueryValue(string scope, string queryString, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false);

        /// <summary>
        /// ignore defaults to null, and maxRecords defaults to uint.MaxValue (4,294,967,295), the
        /// largest limit a caller can express.
        /// </summary>
        Task<IEnumerable<WmiAppInformation>> GetRegistryValues(string scope, string subKeyName, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string[] ignore = null, uint maxRecords = uint.MaxValue);

        Task<JArray> GetVmSummaryInformationAsync(string scope, string vmName, uint[] requestedInformation, uint maxRecords, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false);

        Task<JArray> GetVmStorageStateAsync(string scope, string vmName, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false);
    }
}
