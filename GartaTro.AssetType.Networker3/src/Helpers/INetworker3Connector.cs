/*
 * Contract for authenticated GET calls against the Networker REST API, returning the body as a
 * stream or as text, with progress reporting and cancellation.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using GartaTro.Collector.Common.Interfaces;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;


namespace GartaTro.AssetType.Networker3.Helpers
{
    public interface INetworker3Connector
    {
        Task TestAuthentication(IProgress<IProgressDetails> progress, CancellationToken cancellationToken);

        /// <summary>
        /// In Networker3Connector, isNullable set to true makes a failed status return null instead
        /// of throwing.
        /// </summary>
        Task<Stream> GetStream(string request, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool isNullable=false);

        Task<string> GetString(string uri, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);
    }
}
