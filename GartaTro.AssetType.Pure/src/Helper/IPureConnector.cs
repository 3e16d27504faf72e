/*
 * Declares the asynchronous contract for talking to a remote endpoint. It covers fetching a single
 * or paginated response as a string, asking for the latest current and legacy API versions, and
 * authenticating with either a username and SecureString password or issuer, client and key
 * identifiers for JWT.
 */
using GartaTro.Collector.Common.Interfaces;
using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Pure.Helper
{
    public interface IPureConnector
    {
        /// <summary>
        /// Both fetch methods return the body as a string and take a per-request optional flag
        /// alongside progress reporting and cancellation.
        /// </summary>
        Task<string> GetResponseStringAsync(string uri, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional);
        Task<string> GetPaginatedResponseAsync(string command, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional);
        Task<string> GetLatestApiVersion(CancellationToken cancellationToken);
        Task<string> GetLatestLegacyApiVersion(CancellationToken cancellationToken);
        Task BasicAuthenticate(string username, SecureString password, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken);
        Task JwtAuthenticate(string issuer, string clientId, string keyId, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken);
    }
}
