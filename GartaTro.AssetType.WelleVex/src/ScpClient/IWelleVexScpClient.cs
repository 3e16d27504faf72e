/*
 * Downloads ASUP files from a WelleVex host over SCP. Connect opens the session, and DownloadAsups
 * then saves the autosupport files into a local directory and returns their paths.
 */
using GartaTro.Collector.Common.Interfaces;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.WelleVex.ScpClient
{
    public interface IWelleVexScpClient : IDisposable
    {
        ConnectionInfo ConnectionInfo { get; }
        Task Connect(string host, string username, string password, CancellationToken cancellationToken);
        Task<List<string>> DownloadAsups(string savingPath, IProgress<IProgressDetails> progress, ITrace trace, CancellationToken cancellationToken);
    }
}
