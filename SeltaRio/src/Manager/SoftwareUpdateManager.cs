/*
 * Checks whether a newer collector is available and downloads it. The check goes through the
 * engine (TargetManager.BeginCheckCollectorUpdate); its answer arrives on
 * TargetManager.OnGetCollectorInfoCallback and is passed on through the Callback event. The
 * download fetches the URL the check gave into the application folder, reporting progress in
 * percent, after the optional backups of the running executable and of the log files. Each check that
 * got an answer is reported to the usage tracking (TrackingManager).
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using SeltaRio.Models.ViewModels.Windows.Introduction.SplashScreen;
using SeltaRio.Utility.Classes;

namespace SeltaRio.Manager
{
    public class SoftwareUpdateManager
    {
        /// <summary>
        /// Stored as an int in Settings.SoftwareUpdateEnabled: -1 until the user chose, then 0 or 1.
        /// </summary>
        public enum SoftwareUpdateStatus
        {
            NotSpecified = -1,
            Disabled = 0,
            Enabled = 1
        }

        public delegate void CallbackEventHandler(bool newVersionAvailable, SoftwareUpdateManagerResponse.CheckStatus versionCheckStatus, string downloadUrl);

        public event CallbackEventHandler Callback;

        private readonly string _appUrl;
        private readonly bool _isUnregisteredUser;
        private readonly string _versionNumber;
        private readonly string _collectorId;
        private readonly bool _backupExe;
        private readonly bool _backupLogs;
        private SoftwareUpdateManagerResponse _lastResponse;
        private string _downloadedExecutable;

        public SoftwareUpdateManager(string appUrl, bool isUnregisteredUser, string versionNumber, string collectorId, bool backupExe, bool backupLogs)
        {
            _appUrl = appUrl;
            _isUnregisteredUser = isUnregisteredUser;
            _versionNumber = versionNumber;
            _collectorId = collectorId;
            _backupExe = backupExe;
            _backupLogs = backupLogs;
        }

        /// <summary>
        /// Starts the version check when updates are enabled; the result comes through Callback.
        /// </summary>
        public void IsSoftwareVersionAvailable(bool softwareUpdateEnabled)
        {
            if (!softwareUpdateEnabled)
            {
                return;
            }

            CheckAsync().ContinueWith(t =>
            {
                var response = t.IsFaulted ? new SoftwareUpdateManagerResponse { VersionStatus = SoftwareUpdateManagerResponse.CheckStatus.Failed } : t.Result;
                var newVersionAvailable = response.VersionStatus == SoftwareUpdateManagerResponse.CheckStatus.NewVersion;
                // A check that reached the server is reported to the usage tracking; failures are
                // logged there and never reach the user.
                if (response.VersionStatus != SoftwareUpdateManagerResponse.CheckStatus.Failed)
                {
                    _ = new TrackingManager(_appUrl, _isUnregisteredUser, _versionNumber, _collectorId).TrackCollectorVersionCheck(newVersionAvailable);
                }
                Callback?.Invoke(newVersionAvailable, response.VersionStatus, response.DownloadUrl);
            });
        }

        /// <summary>
        /// Downloads the newer collector. True when the file was saved; GetDownloadedExecutable then
        /// names it.
        /// </summary>
        public async Task<bool> OrchestratedUpgradeCollectorAsync(IProgress<double> progress, CancellationToken cancellationToken)
        {
            try
            {
                var response = _lastResponse ?? await CheckAsync();
                if (response.VersionStatus != SoftwareUpdateManagerResponse.CheckStatus.NewVersion || string.IsNullOrWhiteSpace(response.DownloadUrl))
                {
                    return false;
                }

                var updateFolder = Path.Combine(AppSettings.InfoSettings.APP_FOLDER_LOCATION, "Update");
                var backupFolder = Path.Combine(AppSettings.InfoSettings.APP_FOLDER_LOCATION, "Backup", _versionNumber ?? "current");
                Directory.CreateDirectory(updateFolder);

                if (_backupExe && File.Exists(Environment.ProcessPath))
                {
                    Directory.CreateDirectory(backupFolder);
                    File.Copy(Environment.ProcessPath, Path.Combine(backupFolder, Path.GetFileName(Environment.ProcessPath)), true);
                }

                if (_backupLogs)
                {
                    Directory.CreateDirectory(backupFolder);
                    foreach (var log in Directory.GetFiles(AppSettings.InfoSettings.APP_FOLDER_LOCATION, "*.log"))
                    {
                        File.Copy(log, Path.Combine(backupFolder, Path.GetFileName(log)), true);
                    }
                }

                var uri = new Uri(response.DownloadUrl);
                var fileName = Path.GetFileName(uri.LocalPath);
                var target = Path.Combine(updateFolder, string.IsNullOrWhiteSpace(fileName) ? "Collector.exe" : fileName);

                using (var client = new HttpClient())
                using (var httpResponse = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
                {
                    httpResponse.EnsureSuccessStatusCode();
                    var total = httpResponse.Content.Headers.ContentLength;
                    using (var source = await httpResponse.Content.ReadAsStreamAsync(cancellationToken))
                    using (var file = File.Create(target))
                    {
                        var buffer = new byte[81920];
                        long done = 0;
                        int read;
                        while ((read = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                        {
                            await file.WriteAsync(buffer, 0, read, cancellationToken);
                            done += read;
                            if (total > 0)
                            {
                                progress?.Report(done * 100.0 / total.Value);
                            }
                        }
                    }
                }

                progress?.Report(100);
                _downloadedExecutable = target;
                return true;
            }
            catch (Exception ex)
            {
                AppRunner.Trace.Error("Failed to download the new collector version.", ex);
                return false;
            }
        }

        public string GetDownloadedExecutable()
        {
            return _downloadedExecutable;
        }

        private Task<SoftwareUpdateManagerResponse> CheckAsync()
        {
            var answer = new TaskCompletionSource<SoftwareUpdateManagerResponse>();
            var targetManager = TargetManager.Instance;
            targetManager.OnGetCollectorInfoCallback = response =>
            {
                _lastResponse = response;
                answer.TrySetResult(response);
            };
            var collectorType = _isUnregisteredUser ? CollectorType.PublicEdition : CollectorType.Normal;
            targetManager.BeginCheckCollectorUpdate(collectorType.ToString(), _versionNumber);
            return answer.Task;
        }
    }
}
