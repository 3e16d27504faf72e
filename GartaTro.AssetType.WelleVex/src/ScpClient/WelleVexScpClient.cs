/*
 * Fetches the rotated autosupport files from a fixed support directory on a host through an
 * IScpClientProxy. Connect and each file transfer run on thread-pool tasks. DownloadAsups tries
 * autosupport and then autosupport.1 up to autosupport.13, saving each one as a .txt file in the
 * given folder. It skips names the host lacks and aborts on any other error. During transfers, a
 * handler on the proxy's Downloading event checks the token, and once cancellation is requested it
 * disposes the proxy and throws.
 */
using GartaTro.AssetType.WelleVex.ScpClient.Adaptor;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using Renci.SshNet;
using Renci.SshNet.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.WelleVex.ScpClient
{
    public class WelleVexScpClient : IWelleVexScpClient
    {
        /// <summary>
        /// The trailing slash makes Path.Combine join names with '/' even on Windows, giving for
        /// example /ddr/var/support/autosupport.1.
        /// </summary>
        private const string WelleVexAutoSupportDirectory = "/ddr/var/support/";
        private const string AsupFileName = "autosupport";
        /// <summary>
        /// Number of names tried: autosupport plus autosupport.1 through autosupport.13. It is also
        /// the fixed progress step count, whether or not each file exists.
        /// </summary>
        private const int MaxAsupsCount = 14;

        private readonly IScpClientProxy _client;
        /// <summary>
        /// Null while the proxy holds no client.
        /// </summary>
        public ConnectionInfo ConnectionInfo => _client.ConnectionInfo;

        public WelleVexScpClient(IScpClientProxy clientAdaptor)
        {
            Enforce.NotNull(clientAdaptor, nameof(clientAdaptor));
            _client = clientAdaptor;
        }

        public Task Connect(string host, string username, string password, CancellationToken cancellationToken)
        {
            Enforce.NotNullOrWhitespace(host, nameof(host));
            Enforce.NotNullOrWhitespace(username, nameof(username));
            Enforce.NotNullOrWhitespace(password, nameof(password));

            // Arguments are checked before the task starts, so a bad value throws synchronously.
            // The token only keeps the task from starting, and a connect already running is not
            // interrupted. Proxy exceptions surface when the task is awaited.
            return Task.Factory.StartNew((() => { _client.Connect(host, username, password); }), cancellationToken);
        }

        public async Task<List<string>> DownloadAsups(string savingPath, IProgress<IProgressDetails> progress, ITrace trace, CancellationToken cancellationToken)
        {
            Enforce.NotNullOrWhitespace(savingPath, nameof(savingPath));
            Enforce.NotNull(progress, nameof(progress));
            Enforce.NotNull(trace, nameof(trace));
            // The folder must already exist; the adaptor passes a freshly created temporary
            // directory.
            Enforce.DirectoryExist(savingPath, nameof(savingPath));

            // Ignores the sender and event data; each progress event of a transfer only checks the
            // token.
            EventHandler<ScpDownloadEventArgs> downlaodHandler = (_, e) => ClientDownloadingHandler(cancellationToken);
            var stepsProgress = new StepProgressHandler(progress, MaxAsupsCount, trace);
            var files = new List<string>();
            string file = null;
            // The proxy's add accessor throws ScpClientIsNotConnectedException unless Connect has
            // succeeded, so this method needs a prior connection.
            _client.Downloading += downlaodHandler;

            for (int i = 0; i < MaxAsupsCount; i++)
            {
                // i = 0 gives autosupport; i = 3 gives autosupport.3.
                var asupFileName = (i == 0) ? AsupFileName : $"{AsupFileName}.{i}";
                stepsProgress.NextStep("Downloading ASUP " + asupFileName);

                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Each file lands in the same folder as name plus .txt, for example
                    // autosupport.3.txt.
                    file = await DownloadAsup(savingPath, asupFileName, cancellationToken);
                    files.Add(file);
                }
                catch (ScpClientFileNotFoundException scpClientFileNotFoundException)
                {
                    // A missing name is logged and skipped, and the loop goes on to the next
                    // index, so gaps in the numbering are tolerated.
                    trace.Error("ScpClientFileNotFoundException: Failed to download Asup file " + asupFileName, scpClientFileNotFoundException);
                }
                catch (Exception exception)
                {
                    // Any other failure, including cancellation, removes the handler before
                    // rethrowing so the proxy keeps no reference to it. After a cancellation the
                    // proxy is already disposed, and its remove accessor allows that.
                    trace.Error("Exception: Failed to download Asup file " + asupFileName, exception);
                    _client.Downloading -= downlaodHandler;
                    throw exception;
                }
            }
            
            // Removes the handler before the empty check, so it is unsubscribed on this path too.
            _client.Downloading -= downlaodHandler;
            stepsProgress.Complete();

            // Zero downloaded files, meaning all 14 names were missing, is reported as an error
            // rather than returned as an empty list.
            if (files.Count == 0)
            {
                throw new WelleVexScpClientNoAsupsExistException($"No Asup files in the directory '{WelleVexAutoSupportDirectory}' that start with {AsupFileName}");
            }

            return files;
        }

        /// <summary>
        /// Also called by the cancellation handler, so the proxy may be disposed twice; the proxy's
        /// Dispose nulls its client, which allows a second call.
        /// </summary>
        public void Dispose()
        {
            _client.Dispose();
        }

        /// <summary>
        /// Runs inside the transfer's progress event. Disposing first ends the session, and the
        /// OperationCanceledException thrown next leaves the download and reaches DownloadAsups'
        /// general catch through the awaited task.
        /// </summary>
        private void ClientDownloadingHandler(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                Dispose();
                cancellationToken.ThrowIfCancellationRequested();
            }

        }

        /// <summary>
        /// The local path is returned only after Download has finished without throwing.
        /// </summary>
        private async Task<string> DownloadAsup(string folderPath, string asupFileName, CancellationToken cancellationToken)
        {
            var targetFilePath = GetAsupPath(asupFileName);
            // Example: folder F and name autosupport.2 give F/autosupport.2.txt, which ParseFiles
            // later finds by its .txt extension.
            var outputFilePath = Path.Combine(folderPath, asupFileName + ".txt");

            await Task.Run(() =>
            {
                _client.Download(targetFilePath, new FileInfo(outputFilePath));
            }, cancellationToken);

            return outputFilePath;
        }

        private static string GetAsupPath(string asupFileName)
        {
            return Path.Combine(WelleVexAutoSupportDirectory, asupFileName);
        }
    }
}
