/*
 * Contract for a session with the NetBackup REST API: call Login before fetching, fetch endpoints
 * as streams or strings, then call Logout. In the connector shown, a request with optional true
 * yields null on any failure except Unauthorized instead of throwing.
 */
using GartaTro.Collector.Common.Interfaces;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.NetBackup2.Helpers
{
    public interface INetBackup2Connector
    {
        Task Login(IProgress<IProgressDetails> progress, CancellationToken cancellationToken);
        Task Logout(IProgress<IProgressDetails> progress, CancellationToken cancellationToken);
        
        Task<Stream> GetStream(string uri, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false);
        Task<string> GetString(string uri, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false);
    }
}
