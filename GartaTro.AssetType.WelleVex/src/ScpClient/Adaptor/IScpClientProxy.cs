/*
 * Thin SCP surface that the ASUP downloader depends on, implemented over SSH.NET's ScpClient;
 * Connect must succeed before Download or the Downloading event is used.
 */
using Renci.SshNet;
using Renci.SshNet.Common;
using System;
using System.IO;

namespace GartaTro.AssetType.WelleVex.ScpClient.Adaptor
{
    public interface IScpClientProxy : IDisposable
    {
        /// <summary>
        /// Raised by SSH.NET while a file transfers; the downloader uses it to check cancellation.
        /// </summary>
        event EventHandler<ScpDownloadEventArgs> Downloading;

        ConnectionInfo ConnectionInfo { get; }

        void Connect(string host, string username, string password);

        void Download(string filename, FileInfo fileInfo);

    }
}
