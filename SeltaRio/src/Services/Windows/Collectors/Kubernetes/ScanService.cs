/*
 * Drives the scan screen of the cluster collection wizard: it builds and caches the screen's view
 * model, seeds one row per valid cluster from shared state, then runs the collection.
 * StartCollecting asks the session for a writer that matches the output choice stored under
 * "UploadOption" and lets the asset adaptor gather into it. Meanwhile, per-cluster callbacks and
 * progress reports update the rows and the bar through AppRunner.Invoke, and the writer then
 * commits. GoNext afterwards records a completion state for later screens, and the Cancel button
 * reaches the same cancellation token source through a confirmation dialog. GetViewModel must run
 * before SetClusterList, ClusterCallBack or StartCollecting, since they all use the cached view
 * model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DotNetPLog;
using SeltaRio.Controllers;
using SeltaRio.Controllers.Modals.Dossier;
using SeltaRio.Controllers.Windows;
using SeltaRio.Controllers.Windows.Collectors.Kubernetes;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models;
using SeltaRio.Models.Options;
using SeltaRio.Models.ViewModels;
using SeltaRio.Models.ViewModels.Collectors.Kubernetes;
using SeltaRio.Models.ViewModels.Modals.Dossier;
using SeltaRio.Services.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.Kubernetes;
using GartaTro.AssetType.Kubernetes.Config;
using GartaTro.AssetType.Kubernetes.Models;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Consumer.SaveToExcel;
using GartaTro.Consumer.SaveToSIOKIT;
using GartaTro.Consumer.Uploader;
using SeltaRio.Utility.Helper;
using GartaTro.Collector.Common;
using ClusterStatus = GartaTro.AssetType.Kubernetes.Models.ClusterStatus;

namespace SeltaRio.Services.Windows.Collectors.Kubernetes
{
    [ExcludeFromCodeCoverage]    
    public class ScanService : IService<ScanViewModel>, IDisposable
    {
        private ScanController _controller;
        private IStateManager _stateManager;
        private ScanViewModel _viewModel;
        /// <summary>
        /// Created anew on each StartCollecting call and shared by the writer setup, the gather and
        /// the commit, so one cancel stops all three; CancelCollection and Dispose use the latest
        /// one.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        DossierCancelConfirmationController _cancelConfirmationController;
        /// <summary>
        /// Holds the confirmation dialog controller only while CancelCollection is showing it; null
        /// at all other times.
        /// </summary>
        public DossierCancelConfirmationController CancelConfirmationController
        {
            get => _cancelConfirmationController;
        }
        /// <summary>
        /// State key under which the cluster list is kept; StartCollecting reads the same key as a
        /// literal string.
        /// </summary>
        string _validClustersString = "ValidClusters";

        public ScanService(ScanController controller, IStateManager stateManager)
        {
            this._controller = controller;
            this._stateManager = stateManager;
        }

        /// <summary>
        /// Returns the cached instance on later calls, so the button commands are bound once and
        /// every caller sees the same objects. The start time is the UTC clock at the first call,
        /// formatted with the current culture. Cancel starts visible and Next hidden;
        /// SetScanEndStatus swaps them.
        /// </summary>
        public ScanViewModel GetViewModel()
        {
            if (_viewModel != null) return _viewModel;
            _viewModel = new ScanViewModel();
            _viewModel.CollectionStartLabel = "Collection Start Time";
            _viewModel.CollectionStartFormatted = DateTime.UtcNow.ToString();
            _viewModel.TimeRemainingLabel = "Time Remaining";

            _viewModel.TimeRemaining = new Utility.CustomObjects.NotifyObject<string>() { Value = "5" };

            _viewModel.ProgressBarVisible.Value = true;
            _viewModel.ProgressBarProgress = new Utility.CustomObjects.NotifyObject<double>() { Value = 0 };
            _viewModel.ProgressBarScanText.Value = "Scanning...";

            _viewModel.Cancel = new Utility.CustomObjects.ButtonObject();
            _viewModel.Cancel.Text = "Cancel";
            _viewModel.Cancel.Visibility = new Utility.CustomObjects.NotifyObject<Visibility>() { Value = Visibility.Visible };
            _viewModel.Cancel.SetCommand((cmd) => { CancelCollection(); });

            _viewModel.Next = new Utility.CustomObjects.ButtonObject();
            _viewModel.Next.Text = "Next";
            _viewModel.Next.Visibility = new Utility.CustomObjects.NotifyObject<Visibility>() { Value = Visibility.Hidden };
            _viewModel.Next.SetCommand((cmd) => { GotoNextScreen(); });

            _viewModel.ClusterLabel = "Cluster IP / Hostname";
            _viewModel.StatusLabel = "Status";
            return _viewModel;
        }

        /// <summary>
        /// Used when the scan ends with some cluster not completed: it hides the bar and Cancel and
        /// shows Next, so the user moves on by hand.
        /// </summary>
        public void SetScanEndStatus()
        {
            _viewModel.ProgressBarVisible.Value = false;
            _viewModel.Cancel.Visibility.Value = Visibility.Hidden;
            _viewModel.Next.Visibility.Value = Visibility.Visible;
        }

        private void GotoNextScreen()
        {
            _controller.GoNext(ShouldBeUploaded(), null);
        }

        /// <summary>
        /// Replaces the row collection rather than clearing it, so repeated calls never duplicate
        /// rows; if state holds no cluster list, the existing rows stay. Each row starts as Started
        /// and is later matched by its server string in ClusterCallBack.
        /// </summary>
        public void SetClusterList()
        {
            if (_stateManager.Contains<List<KubernetesClusterInformation>>(_validClustersString))
            {
                var clusters = _stateManager.Get<List<KubernetesClusterInformation>>(_validClustersString);
                _viewModel.ClusterList.Value = new ObservableCollection<ClusterScanInfo>();

                foreach (KubernetesClusterInformation cluster in clusters)
                {
                    _viewModel.ClusterList.Value.Add(
                        new ClusterScanInfo
                        {
                            Cluster = cluster.ClusterServer,
                            Status = new Utility.CustomObjects.NotifyObject<ClusterStatus> { Value = ClusterStatus.Connecting },
                            StatusText = new SeltaRio.Utility.CustomObjects.NotifyObject<string> { Value = ClusterStatus.Connecting.GetEnumDescription() },
                        });
                }
            }
        }
        /// <summary>
        /// Reads the option stored by the upload options screen; it is the only choice that
        /// produces no local file.
        /// </summary>
        public bool ShouldBeUploaded()
        {
            return (_stateManager.Get<CollectorRunOutputOptions>("UploadOption").Equals(CollectorRunOutputOptions.UploadNow));
        }

        /// <summary>
        /// The row lookup runs on the caller's thread and reports for unknown clusters are dropped;
        /// the view model changes run inside AppRunner.Invoke. Totals are recounted over all rows
        /// each time instead of incremented, so repeated reports for one cluster never double
        /// count. Statuses are tested as flags: rows Completed, Completed and one with a bad bit
        /// give TotalCompletes 2 and TotalErrors 1, and a status with both a bad and a warning bit
        /// counts in both totals.
        /// </summary>
        public void ClusterCallBack(KubernetesCallbackAction callBackReport)
        {
            var cluster = _viewModel.ClusterList.Value.FirstOrDefault(c => c.Cluster == callBackReport.Cluster);
            if (cluster is null) return;
            AppRunner.Invoke(() =>
            {
                cluster.StatusText.Value = callBackReport.Status.GetEnumDescription();
                cluster.Status.Value = callBackReport.Status;
                _viewModel.TotalCompletes.Value = _viewModel.ClusterList.Value.Count(c => c.Status.Value == ClusterStatus.Success);
                _viewModel.TotalErrors.Value = _viewModel.ClusterList.Value.Count(c => (c.Status.Value & ClusterStatus.Invalid) != 0);
                _viewModel.TotalWarnings.Value = _viewModel.ClusterList.Value.Count(c => (c.Status.Value & ClusterStatus.Warning) != 0);
            });
        }
        /// <summary>
        /// Writes the outcome under "KubernetesState". When every row carries a bad bit, or there
        /// are no rows at all, the run is marked unresponsive and the output choice is ignored.
        /// Otherwise the state follows the upload option, and the spreadsheet option also stores
        /// the folder and file name joined by Path.Combine, with the .xlsx extension that
        /// StartCollecting guarantees for the file actually written. An option outside the three
        /// cases leaves the key untouched.
        /// </summary>
        public void GoNext()
        {
            if (!_viewModel.ClusterList.Value.Any(c => (c.Status.Value & ClusterStatus.Invalid) == 0))
            {
                _stateManager.Add<KubernetesCompletionState>("KubernetesState", KubernetesCompletionState.ClusterUnresponsive);
                return;
            }
            switch (_stateManager.Get<CollectorRunOutputOptions>("UploadOption"))
            {
                case CollectorRunOutputOptions.UploadNow:
                    _stateManager.Add<KubernetesCompletionState>("KubernetesState", KubernetesCompletionState.SuccessUploadLive);
                    break;
                case CollectorRunOutputOptions.UploadKit:
                    _stateManager.Add<KubernetesCompletionState>("KubernetesState", KubernetesCompletionState.SuccessSiokit);
                    break;
                case CollectorRunOutputOptions.InventoryMode:
                    string folderPath = _stateManager.Get<string>("FilePath");
                    string filename = _stateManager.Get<string>("FileName");
                    _stateManager.Add<KubernetesCompletionState>("KubernetesState", KubernetesCompletionState.SuccessExcel);
                    _stateManager.Add("KubernetesExcelPath", Path.Combine(folderPath, filename.GuaranteeExtension(".xlsx")));
                    break;
            }
        }
        /// <summary>
        /// Returns true only when every row ends exactly Completed; otherwise it shows the Next
        /// button and returns false. Without an asset adaptor in state nothing is gathered, but
        /// GoNext still runs and the rows stay Started, so the result is false unless there are no
        /// rows.
        /// </summary>
        public async Task<bool> StartCollecting()
        {
            // Seeds the rows first so callbacks that arrive during the gather find their cluster.
            SetClusterList();
            Progress<IProgressDetails> progress = new Progress<IProgressDetails>();

            if (_stateManager.Contains<IAssetAdaptor>("AssetAdaptor"))
            {
                var adaptor = _stateManager.Get<IAssetAdaptor>("AssetAdaptor");
                var outputOption = _stateManager.Get<CollectorRunOutputOptions>("UploadOption");
                List<KubernetesClusterInformation> validClusters = new List<KubernetesClusterInformation>();
                if (_stateManager.Contains<List<KubernetesClusterInformation>>("ValidClusters"))
                    validClusters = _stateManager.Get<List<KubernetesClusterInformation>>("ValidClusters");
                // Three steps, matching the three NextStepProgress calls below: writer setup,
                // gather and commit.
                var handler = new StepProgressHandler(progress, 3, AppRunner.Trace);
                progress.ProgressChanged += (s, e) =>
                {
                    UpdateProgressCallBack(e);
                };

                string fileExtension;
                object consumerOptions = null;
                object consumerCommitOptions = null;
                string consumerStatus = string.Empty;
                // Only the server strings go to the gatherer; they are the same strings
                // ClusterCallBack matches rows on.
                var adapterOptions = new KubernetesGatherOptions
                {
                    Clusters = validClusters.Select(c => c.ClusterServer).ToList(),
                    OnClusterUpdate = (updateReport) =>
                    {
                        ClusterCallBack(updateReport);
                    }
                };
                // Picks writer options for each output choice. Only the kit choice also sets
                // commit options, and those select the commit overload below; upload needs just
                // the project name.
                switch (outputOption)
                {
                    case CollectorRunOutputOptions.InventoryMode:
                        consumerStatus = "Generating Excel...";
                        var excelPath = _stateManager.Get<string>("FilePath");
                        var excelName = _stateManager.Get<string>("FileName");
                        fileExtension = ".xlsx";
                        consumerOptions = new SaveToExcelConfig
                        {
                            AssetType = "Kubernetes",
                            Path = excelPath,
                            Filename = excelName.GuaranteeExtension(fileExtension)
                        };
                        break;
                    case CollectorRunOutputOptions.UploadKit:
                        consumerStatus = "Generating SIOKIT...";
                        fileExtension = ".siokit";
                        consumerOptions = new SaveToSIOKITConfig();
                        var siokitPath = _stateManager.Get<string>("FilePath");
                        var siokitName = _stateManager.Get<string>("FileName");
                        consumerCommitOptions = new SaveToSIOKITCommitOptions
                        {
                            Path = siokitPath,
                            FileName = siokitName.GuaranteeExtension(fileExtension)
                        };
                        break;
                    case CollectorRunOutputOptions.UploadNow:
                        consumerStatus = "Uploading...";
                        string projectName = _stateManager.Get<string>("ProjectName");
                        consumerOptions = new UploaderConfig { ProjectName = projectName };
                        break;
                    default:
                        break;
                }

                // A fresh source per run, so a cancel from an earlier run cannot stop this one.
                _cancellationTokenSource = new CancellationTokenSource();
                // The writer is built before gathering so the adaptor can write into it; the cast
                // throws InvalidCastException if the session is not a manifest consumer provider.
                var consumer = await ((IManifestConsumerProvider)AppRunner.CollectorSession)
                    .MakeManifestConsumerAsync(
                        consumerOptions,
                        handler.NextStepProgress("Initializing Writer..."),
                        _cancellationTokenSource.Token);
                await adaptor.GatherAsync(
                    adapterOptions,
                    consumer,
                    handler.NextStepProgress("Initializing Gather..."),
                    _cancellationTokenSource.Token);
                // Commits only when the manifest holds more than two entries; otherwise nothing is
                // written or uploaded and ManifestUploaded is not set.
                if (consumer.Manifest.Count > 2)
                {
                    _viewModel.ProgressBarScanText.Value = consumerStatus;
                    if (consumerCommitOptions == null)
                    {
                        await consumer.CommitAsync(
                            handler.NextStepProgress("Committing..."),
                            _cancellationTokenSource.Token);
                    }
                    else
                    {
                        await consumer.CommitAsync(
                            consumerCommitOptions,
                            handler.NextStepProgress("Committing..."),
                            _cancellationTokenSource.Token);
                    }
                    // Stored for later screens only after the commit has completed.
                    _stateManager.Add("ManifestUploaded", consumer.Manifest);

                }
                handler.Complete();
            }
            GoNext();
            // Any status other than exactly Completed keeps the screen open with Next shown.
            if (!_viewModel.ClusterList.Value.All(c => c.Status.Value == ClusterStatus.Success))
            {
                SetScanEndStatus();
                
                return false;
                

            }
            return true;

        }

        /// <summary>
        /// May run on any thread that raises ProgressChanged, so the bar value is set through
        /// AppRunner.Invoke.
        /// </summary>
        void UpdateProgressCallBack(IProgressDetails progress)
        {
            AppRunner.Invoke(() =>
            {
                _viewModel.ProgressBarProgress.Value = progress.ProgressPercentage;
            });
        }

        /// <summary>
        /// Ignores clicks once cancellation has been requested. Otherwise it shows a confirmation
        /// dialog whose Yes command alone shows the wait cursor, cancels the shared token and
        /// closes the dialog, so the awaited calls in StartCollecting see the cancellation. The
        /// controller is exposed through CancelConfirmationController only while the dialog call is
        /// in progress.
        /// </summary>
        void CancelCollection()
        {
            if (_cancellationTokenSource.Token.IsCancellationRequested) return;

            var confirmCancel = new DossierCancelConfirmationController();
            var cancelViewModel = new DossierCancelConfirmationViewModel();
            cancelViewModel.YesButton.SetCommand((y) =>
            {
                WaitCursor.DisplayWaitCursor();
                _cancellationTokenSource.Cancel();
                confirmCancel.CloseModal();
            });
            confirmCancel.SetDataContext(cancelViewModel);
            _cancelConfirmationController = confirmCancel;
            confirmCancel.ShowDialogModal();
            _cancelConfirmationController = null;
        }

        /// <summary>
        /// Triggers when the collector services are done and ready to be removed from memory.
        /// </summary>
        public void Dispose()
        {
            // Drops the view model so a later GetViewModel call builds a new one.
            _cancellationTokenSource?.Dispose();
            _viewModel = null;
        }
    }

}
