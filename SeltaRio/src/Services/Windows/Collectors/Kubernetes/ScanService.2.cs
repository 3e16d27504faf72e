/*
 * Runs a Kubernetes collection for the clusters held in shared state and reports it on a scan
 * screen. GetViewModel builds the screen once, and SetClusterList adds one row per cluster.
 * StartCollecting then creates an output consumer for the chosen upload option, gathers through
 * the stored asset adaptor, commits the result and calls GoNext to record a completion state.
 * Per-cluster status and overall progress arrive as callbacks and are applied to the view model
 * through AppRunner.Invoke. The cancel button asks for confirmation before cancelling the token
 * shared by the consumer, gather and commit calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SeltaRio.Controllers.Modals.Dossier;
using SeltaRio.Controllers.Windows.Collectors.Kubernetes;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.ViewModels.Collectors.Kubernetes;
using SeltaRio.Models.ViewModels.Modals.Dossier;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using GartaTro.AssetType.Kubernetes.Config;
using GartaTro.AssetType.Kubernetes.Models;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Consumer.SaveToExcel;
using GartaTro.Consumer.SaveToSIOKIT;
using GartaTro.Consumer.Uploader;

namespace SeltaRio.Services.Windows.Collectors.Kubernetes
{
    [ExcludeFromCodeCoverage]
    public class ScanService : IService<ScanViewModel>, IDisposable
    {
        private ScanController _controller;
        private IStateManager _stateManager;
        private ScanViewModel _viewModel;
        /// <summary>
        /// Created by each StartCollecting call just before the consumer is made. The same token
        /// reaches the consumer creation, the gather and the commit, so one cancel from the
        /// confirmation dialog reaches whichever of them is running.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Non-null only while CancelCollection is showing the confirmation dialog.
        /// </summary>
        private DossierCancelConfirmationController _cancelConfirmationController;

        public DossierCancelConfirmationController CancelConfirmationController => _cancelConfirmationController;

        /// <summary>
        /// State key read by SetClusterList for the cluster list.
        /// </summary>
        private string _validClustersString = "ValidClusters";

        public ScanService(ScanController controller, IStateManager stateManager)
        {
            _controller = controller;
            _stateManager = stateManager;
        }

        /// <summary>
        /// Builds the model on the first call and returns that same instance afterwards until
        /// Dispose clears it, so the start time shown is the UTC time of the first call.
        /// </summary>
        public ScanViewModel GetViewModel()
        {
            if (_viewModel != null)
            {
                return _viewModel;
            }
            _viewModel = new ScanViewModel();
            _viewModel.CollectionStartLabel = "Collection Start Time";
            _viewModel.CollectionStartFormatted = DateTime.UtcNow.ToString();
            _viewModel.TimeRemainingLabel = "Time Remaining";
            _viewModel.TimeRemaining = new NotifyObject<string> { Value = "5" };
            _viewModel.ProgressBarProgress = new NotifyObject<double> { Value = 0 };
            _viewModel.ProgressBarScanText = "Scanning...";
            _viewModel.Cancel = new ButtonObject();
            _viewModel.Cancel.Text = "Cancel";
            _viewModel.Cancel.SetCommand(delegate { CancelCollection(); });
            _viewModel.ClusterLabel = "Cluster IP / Hostname";
            _viewModel.StatusLabel = "Status";
            return _viewModel;
        }

        /// <summary>
        /// Must run after GetViewModel, since it writes into _viewModel. When the key is present it
        /// replaces the list with a fresh collection holding one row per cluster server, each with
        /// empty status holders. When the key is absent, the list is left as it was.
        /// </summary>
        public void SetClusterList()
        {
            if (_stateManager.Contains<List<KubernetesClusterInformation>>(_validClustersString))
            {
                List<KubernetesClusterInformation> validClusters = _stateManager.Get<List<KubernetesClusterInformation>>(_validClustersString);
                _viewModel.ClusterList.Value = new ObservableCollection<ClusterScanInfo>();
                foreach (KubernetesClusterInformation kubernetesCluster in validClusters)
                {
                    _viewModel.ClusterList.Value.Add(new ClusterScanInfo
                    {
                        Cluster = kubernetesCluster.ClusterServer,
                        Status = new NotifyObject<ClusterStatus>(),
                        StatusText = new NotifyObject<string>()
                    });
                }
            }
        }

        /// <summary>
        /// True only when the upload option stored in state is UploadNow.
        /// </summary>
        public bool ShouldBeUploaded()
        {
            CollectorRunOutputOptions collectorRunOutputOptions = _stateManager.Get<CollectorRunOutputOptions>(Constants.UploadOption);
            return collectorRunOutputOptions.Equals(CollectorRunOutputOptions.UploadNow);
        }

        /// <summary>
        /// Rows are matched on the cluster server string, and a report for a cluster with no row is
        /// dropped. The text is set before the parse. The parse is case-insensitive, so a status of
        /// "pinged" sets ClusterStatus.Pinged, while a name matching no ClusterStatus member makes
        /// Enum.Parse throw after the text has already changed.
        /// </summary>
        public void ClusterCallBack(KubernetesCallbackAction callBackReport)
        {
            ClusterScanInfo clusterScanInfo = _viewModel.ClusterList.Value.FirstOrDefault((c) => c.Cluster == callBackReport.Cluster);
            if (clusterScanInfo == null)
            {
                return;
            }
            Action action = default(Action);

            action = delegate
            {
                clusterScanInfo.StatusText.Value = callBackReport.Status;
                clusterScanInfo.Status.Value = (ClusterStatus)Enum.Parse(typeof(ClusterStatus), callBackReport.Status, true);
            };
            // The view model update is handed to AppRunner.Invoke rather than run directly in the
            // callback.
            AppRunner.Invoke(action);
        }

        /// <summary>
        /// Records the outcome under the KubernetesState key. If no row reached Pinged, including
        /// when the list is empty, the state is ClusterUnresponsive and nothing else is stored.
        /// Otherwise the state follows the upload option, and an option outside the three cases
        /// stores nothing.
        /// </summary>
        public void GoNext()
        {
            if (!_viewModel.ClusterList.Value.Any((ClusterScanInfo c) => c.Status.Value == ClusterStatus.Pinged))
            {
                _stateManager.Add(Constants.KubernetesState, KubernetesCompletionState.ClusterUnresponsive);
                return;
            }
            CollectorRunOutputOptions collectorRunOutputOptions = _stateManager.Get<CollectorRunOutputOptions>(Constants.UploadOption);
            switch (collectorRunOutputOptions)
            {
                case CollectorRunOutputOptions.UploadNow:
                    _stateManager.Add(Constants.KubernetesState, KubernetesCompletionState.SuccessUploadLive);
                    break;
                case CollectorRunOutputOptions.UploadKit:
                    _stateManager.Add(Constants.KubernetesState, KubernetesCompletionState.SuccessSiokit);
                    break;
                case CollectorRunOutputOptions.InventoryMode:
                    {
                        string filePath = _stateManager.Get<string>(Constants.FilePath);
                        string fileName = _stateManager.Get<string>(Constants.FileName);
                        _stateManager.Add(Constants.KubernetesState, KubernetesCompletionState.SuccessExcel);
                        // The stored path is the folder and file name with the same extension that
                        // StartCollecting guarantees for the file actually written.
                        _stateManager.Add(Constants.KubernetesExcelPath, System.IO.Path.Combine(filePath, fileName.GuaranteeExtension(".xlsx")));
                        break;
                    }
            }
        }

        /// <summary>
        /// SetClusterList runs first so that rows exist before cluster reports arrive, because
        /// ClusterCallBack drops reports for unknown clusters. Without a stored asset adaptor no
        /// gathering happens, but GoNext still runs. An exception from any awaited call leaves the
        /// method before GoNext, so no completion state is recorded.
        /// </summary>
        public async Task<bool> StartCollecting()
        {
            SetClusterList();
            // Progress<T> raises ProgressChanged through the synchronization context current at
            // construction. The same object feeds the step handler and the commit.
            Progress<IProgressDetails> progress = new Progress<IProgressDetails>();
            if (_stateManager.Contains<IAssetAdaptor>(Constants.AssetAdaptor))
            {
                IAssetAdaptor adaptor = _stateManager.Get<IAssetAdaptor>(Constants.AssetAdaptor);
                CollectorRunOutputOptions collectorOptionType = _stateManager.Get<CollectorRunOutputOptions>(Constants.UploadOption);
                List<KubernetesClusterInformation> validClusters = null;
                if (_stateManager.Contains<List<KubernetesClusterInformation>>(Constants.ValidClusters))
                {
                    validClusters = _stateManager.Get<List<KubernetesClusterInformation>>(Constants.ValidClusters);
                }
                // One step per valid cluster, or one when no list is stored; three clusters give a
                // step count of 3.
                StepProgressHandler stepProgress = new StepProgressHandler(progress, validClusters?.Count ?? 1, AppRunner.Trace);
                progress.ProgressChanged += delegate (object s, IProgressDetails e)
                {
                    UpdateProgressCallBack(e);
                };
                // Which of these is filled depends on the option. Excel and live upload put
                // everything in the consumer config, while SIOKIT puts the output path and name in
                // the commit options. Any other option leaves both null.
                object consumerConfig = null;
                object consumerCommitOptions = null;
                // The cluster names passed to the adaptor come from the same list, and the adaptor
                // gets an empty list when none is stored.
                KubernetesPerformanceOptions adapterOptions = new KubernetesPerformanceOptions
                {
                    Clusters = (validClusters ?? new List<KubernetesClusterInformation>()).Select((KubernetesClusterInformation c) => c.ClusterServer).ToList(),
                    OnClusterUpdate = delegate (KubernetesCallbackAction updateReport)
                    {
                        ClusterCallBack(updateReport);
                    }
                };
                switch (collectorOptionType)
                {
                    case CollectorRunOutputOptions.InventoryMode:
                        {
                            string outputDirectory = _stateManager.Get<string>(Constants.FilePath);
                            string fileName = _stateManager.Get<string>(Constants.FileName);
                            string extension = ".xlsx";
                            consumerConfig = new SaveToExcelConfig
                            {
                                AssetType = "Kubernetes",
                                Path = outputDirectory,
                                Filename = fileName.GuaranteeExtension(extension)
                            };
                            consumerCommitOptions = null;
                            break;
                        }
                    case CollectorRunOutputOptions.UploadKit:
                        {
                            string extension = ".siokit";
                            consumerConfig = new SaveToSIOKITConfig();
                            string outputDirectory = _stateManager.Get<string>(Constants.FilePath);
                            string fileName = _stateManager.Get<string>(Constants.FileName);
                            consumerCommitOptions = new SaveToSIOKITCommitOptions
                            {
                                Path = outputDirectory,
                                FileName = fileName.GuaranteeExtension(extension)
                            };
                            break;
                        }
                    case CollectorRunOutputOptions.UploadNow:
                        {
                            string projectName = _stateManager.Get<string>(Constants.ProjectName);
                            consumerConfig = new UploaderConfig
                            {
                                ProjectName = projectName
                            };
                            break;
                        }
                }
                _cancellationTokenSource = new CancellationTokenSource();
                // The consumer must exist before GatherAsync, which receives it. Each of the two
                // calls takes the next step progress with its own label.
                IManifestConsumer manifestConsumer = await AppRunner.CollectorSession.MakeManifestConsumerAsync(consumerConfig, stepProgress.NextStepProgress("Initializing Writer..."), _cancellationTokenSource.Token);
                await adaptor.GatherAsync(adapterOptions, manifestConsumer, stepProgress.NextStepProgress("Initializing Gather..."), _cancellationTokenSource.Token);
                // CommitAsync runs only when the manifest holds more than two entries; otherwise
                // it is skipped and ManifestUploaded is not stored. Null commit options select the
                // overload without them.
                if (manifestConsumer.Manifest.Count > 2u)
                {
                    if (consumerCommitOptions == null)
                    {
                        await manifestConsumer.CommitAsync(progress, _cancellationTokenSource.Token);
                    }
                    else
                    {
                        await manifestConsumer.CommitAsync(consumerCommitOptions, progress, _cancellationTokenSource.Token);
                    }
                    _stateManager.Add(Constants.ManifestUploaded, manifestConsumer.Manifest);
                }
                stepProgress.Complete();
            }
            GoNext();
            return true;
        }

        /// <summary>
        /// Copies the percentage onto the progress bar through AppRunner.Invoke.
        /// </summary>
        private void UpdateProgressCallBack(IProgressDetails progress)
        {
            Action action = default(Action);

            action = delegate
            {
                _viewModel.ProgressBarProgress.Value = progress.ProgressPercentage;
            };
            AppRunner.Invoke(action);
        }

        /// <summary>
        /// Relies on _cancellationTokenSource having been created by StartCollecting, and does
        /// nothing once cancellation has been requested. Choosing Yes shows the wait cursor,
        /// cancels the shared token and closes the dialog.
        /// </summary>
        private void CancelCollection()
        {
            if (!_cancellationTokenSource.Token.IsCancellationRequested)
            {
                DossierCancelConfirmationController confirmCancel = new DossierCancelConfirmationController();
                DossierCancelConfirmationViewModel confirmCancelViewModel = new DossierCancelConfirmationViewModel();
                confirmCancelViewModel.YesButton.SetCommand(delegate
                {
                    WaitCursor.DisplayWaitCursor();
                    _cancellationTokenSource.Cancel();
                    confirmCancel.CloseModal();
                });
                confirmCancel.SetDataContext(confirmCancelViewModel);
                // The dialog is exposed through CancelConfirmationController for the duration of
                // the ShowDialogModal call and cleared when that call returns.
                _cancelConfirmationController = confirmCancel;
                confirmCancel.ShowDialogModal();
                _cancelConfirmationController = null;
            }

        }

        public void Dispose()
        {
            // The token source exists only if StartCollecting reached the point of creating it.
            _cancellationTokenSource?.Dispose();
            // Clearing the model makes the next GetViewModel build a fresh one.
            _viewModel = null;
        }
    }
}
