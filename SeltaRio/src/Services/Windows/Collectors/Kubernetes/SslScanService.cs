/*
 * Checks each stored cluster's API endpoint concurrently and shows per-row status, progress and
 * selection for a wizard step. GetViewModel must run before StartScanning, because StartScanning
 * writes into the cached view model. StartScanning builds rows from the cluster list in the state
 * manager, then starts one verification per row without waiting. Results are applied on the UI
 * thread, and CompleteScan then settles leftover rows and enables navigation. GoNext either
 * records the unresponsive outcome or replaces the stored list with only the selected clusters.
 * The shared cancellation source is reset by CleanupScan when the user leaves or the service is
 * disposed.
 */
using SeltaRio.Controllers.Windows.Collectors.Kubernetes;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models;
using SeltaRio.Models.ViewModels.Collectors.Kubernetes;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.CustomObjects;
using GartaTro.AssetType.Kubernetes.Config;
using GartaTro.AssetType.Kubernetes.Models;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common;
using ClusterStatus = SeltaRio.Models.ViewModels.Collectors.Kubernetes.ClusterStatus;

namespace SeltaRio.Services.Windows.Collectors.Kubernetes
{
    public sealed class SslScanService : IService<SslScanViewModel>, IDisposable
    {
        private readonly SslScanController _controller;
        private readonly IStateManager _stateManager;
        private readonly ISslVerificationService _sslVerificationService;
        private readonly ITrace _logger;
        private SslScanViewModel _viewModel;
        private CancellationTokenSource _scanCancellationTokenSource;
        /// <summary>
        /// Set while HandleSelectAll flips many rows, so the per-row change handlers skip
        /// recomputing and the summary flags are worked out once at the end.
        /// </summary>
        private bool _isUpdatingSelection;
        private readonly string _pingedStatus = "Pinged";

        /// <summary>
        /// State key read when rows are built and overwritten in GoNext with the selected subset.
        /// </summary>
        private readonly string _validCluster = "ValidClusters";
        private readonly string _sslVerificationUrl = "api/v1/nodes";

        public SslScanService(
            SslScanController controller,
            IStateManager stateManager,
            ISslVerificationService sslVerificationService,
            ITrace logger)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(sslVerificationService, nameof(sslVerificationService));
            Enforce.NotNull(logger, nameof(logger));
            _controller = controller;
            _stateManager = stateManager;
            _sslVerificationService = sslVerificationService;
            _logger = logger;
        }

        public SslScanViewModel GetViewModel()
        {
            // The view model is cached so its buttons and bindings are created once; StartScanning
            // and every handler work on this same instance.
            if (_viewModel != null)
            {
                return (_viewModel);
            }
            _viewModel = new SslScanViewModel();
            _viewModel.BackButton = new ButtonObject(cmd => GoBack()) { Text = "Back" };
            _viewModel.StartCollectionButton = new ButtonObject(cmd => GoNext()) { UpdatableText = new NotifyObject<string>{Value = "Start Collection" } };
            _viewModel.SelectAllButton = new ButtonObject(cmd => HandleSelectAll()) { Text = "Select All" };
            return (_viewModel);
        }

        public void StartScanning()
        {
            _viewModel.ProgressBarProgress.Value = 0;
            _viewModel.ProgressBarScanText.Value = "Scanning...";
            _viewModel.IsScanning.Value = true;
            _viewModel.HasAnySelected.Value = false;
            // Restores the label, because CompleteScan may have changed it to "Next" on an earlier
            // run where every cluster was unreachable.
            _viewModel.StartCollectionButton.UpdatableText.Value = "Start Collection";
            InitializeClusterList();
            // Not awaited, so StartScanning returns at once and rows update as each result
            // arrives.
            _ = StartSslVerification();
        }

        private void InitializeClusterList()
        {
            var clusters = new ObservableCollection<SslClusterInfo>();
            // A missing key leaves the list empty, which sends StartSslVerification straight to
            // CompleteScan.
            if (_stateManager.Contains<List<KubernetesClusterInformation>>(_validCluster))
            {
                var validClusters = _stateManager.Get<List<KubernetesClusterInformation>>(_validCluster);
                foreach (var cluster_info in validClusters)
                {
                    var row = new SslClusterInfo();
                    row.ClusterAddress.Value = cluster_info.ClusterServer;
                    row.Status.Value = ClusterStatus.Connecting;
                    row.ConnectionStatusText.Value = "Connecting";
                    row.SslCertificateStatus.Value = SslCertificateStatus.None;
                    row.SslCertificateStatusText.Value = string.Empty;
                    // Checkboxes stay disabled until a result shows the cluster answered.
                    row.IsCheckboxEnabled.Value = false;
                    // Every selection change recomputes the summary flags, unless the
                    // HandleSelectAll guard is set.
                    row.IsSelected.PropertyChanged += (_, __) =>
                    {
                        UpdateSelectedProperties();
                    };
                    clusters.Add(row);
                }
            }
            _viewModel.ClusterList.Value = clusters;
            // Refreshes the flags for the new list; with no enabled rows, nothing counts as
            // selected.
            UpdateSelectedProperties();
        }

        private async Task StartSslVerification()
        {
            // Cancels any scan still running from an earlier call before a fresh source is made
            // for this one.
            _scanCancellationTokenSource?.Cancel();
            _scanCancellationTokenSource = new CancellationTokenSource();
            var token = _scanCancellationTokenSource.Token;
            var clusters = _viewModel.ClusterList.Value;
            if (clusters == null || clusters.Count == 0)
            {
                CompleteScan();
                return;
            }
            // All rows are verified in parallel, and each task handles its own failure, so one bad
            // cluster does not stop the others from finishing.
            var tasks = clusters.Select(cluster => VerifyClusterSsl(cluster, token)).ToList();
            // CompleteScan runs after every row has reported, including rows ended by
            // cancellation.
            await Task.WhenAll(tasks);
            // A later StartScanning replaces the list; this scan then leaves the new rows alone.
            if (!ReferenceEquals(clusters, _viewModel.ClusterList.Value))
            {
                return;
            }
            CompleteScan();
        }

 

        
        private async Task VerifyClusterSsl(SslClusterInfo cluster, CancellationToken token)
        {
            try
            {
                // A malformed address makes the Uri constructor throw, which the catch below turns
                // into an Unreachable row.
                var url = new Uri(cluster.ClusterAddress.Value.TrimEnd('/') + "/" + _sslVerificationUrl);
                var verificationResult = await _sslVerificationService.Verify(url, token);
                var sslState = verificationResult.GetSslVerificationState();
                // Row and progress properties are bound to the UI, so they are changed through
                // AppRunner.Invoke rather than on the thread where the await resumed.
                AppRunner.Invoke(() =>
                {
                    MapSslResultToClusterRow(cluster, sslState);
                    UpdateProgress();
                });
            }
            catch (Exception ex)
            {
                // Cancellation also ends up here, so rows stopped by CleanupScan are marked
                // Unreachable.
                _logger.Error($"[Kubernetes] SSL verification failed for {cluster.ClusterAddress.Value}: {ex.Message}", ex);
                AppRunner.Invoke(() =>
                {
                    cluster.Status.Value = ClusterStatus.Unreachable;
                    cluster.ConnectionStatusText.Value = "Unreachable";
                    cluster.SslCertificateStatus.Value = SslCertificateStatus.None;
                    cluster.SslCertificateStatusText.Value = string.Empty;
                    cluster.IsCheckboxEnabled.Value = false;
                    UpdateProgress();
                });
            }
        }

        /// <summary>
        /// An invalid certificate still counts as reachable: the row becomes Verified and
        /// selectable. Only Unreachable or an unmatched state disables the checkbox.
        /// </summary>
        private void MapSslResultToClusterRow(
            SslClusterInfo cluster,
            SslVerificationState sslState)
        {
            switch (sslState)
            {
                case SslVerificationState.Passed:
                    cluster.Status.Value = ClusterStatus.Verified;
                    cluster.ConnectionStatusText.Value = _pingedStatus;
                    cluster.SslCertificateStatus.Value = SslCertificateStatus.Valid;
                    cluster.SslCertificateStatusText.Value = SslCertificateStatus.Valid.GetEnumDescription();
                    cluster.IsCheckboxEnabled.Value = true;
                    break;
                case SslVerificationState.Invalid:
                    cluster.Status.Value = ClusterStatus.Verified;
                    cluster.ConnectionStatusText.Value = _pingedStatus;
                    cluster.SslCertificateStatus.Value = SslCertificateStatus.Invalid;
                    cluster.SslCertificateStatusText.Value = SslCertificateStatus.Invalid.GetEnumDescription();
                    cluster.IsCheckboxEnabled.Value = true;
                    break;
                case SslVerificationState.Unreachable:
                // Falls through, so any state not listed above is shown as unreachable.
                default:
                    cluster.Status.Value = ClusterStatus.Unreachable;
                    cluster.ConnectionStatusText.Value = "Unreachable";
                    cluster.SslCertificateStatus.Value = SslCertificateStatus.None;
                    cluster.SslCertificateStatusText.Value = string.Empty;
                    cluster.IsCheckboxEnabled.Value = false;
                    break;
            }
        }
                 
        private void UpdateProgress()
        {
            var clusters = _viewModel.ClusterList.Value;
            if (clusters == null || clusters.Count == 0)
            {               
                return;
            }
            // Any row that has left Connecting counts as done; for example, 3 finished out of 4
            // sets the bar to 75.
            var completedCount = clusters.Count(clusterInfo => clusterInfo.Status.Value != ClusterStatus.Connecting);
            var totalCount = clusters.Count;
            _viewModel.ProgressBarProgress.Value = ((double)completedCount / totalCount) * 100;
        }
        
        private void CompleteScan()
        {
            // Runs on the UI thread like the per-row updates, so it sees every row change queued
            // before it.
            AppRunner.Invoke(() =>
            {
                // --- CONTRIBUTOR NOTE: FINAL UNREACHABLE NORMALIZATION ---
                // Any row still left in Connecting state after verification work ends must become Unreachable.
                // Unreachable rows remain checkbox-disabled, even if earlier selection state had accidentally been set.
                // --- END CONTRIBUTOR NOTE ---
                if (_viewModel.ClusterList.Value != null)
                {
                    foreach (var cluster in _viewModel.ClusterList.Value)
                    {
                        if (cluster.Status.Value == ClusterStatus.Connecting)
                        {
                            cluster.Status.Value = ClusterStatus.Unreachable;
                            cluster.ConnectionStatusText.Value = "Unreachable";
                            cluster.SslCertificateStatus.Value = SslCertificateStatus.None;
                            cluster.SslCertificateStatusText.Value = string.Empty;
                            cluster.IsCheckboxEnabled.Value = false;
                            // Clearing the selection fires the row's handler, so the summary flags
                            // drop this row.
                            cluster.IsSelected.Value = false;
                        }
                    }
                }
                // Forced to 100 even when the list was empty and UpdateProgress never ran.
                _viewModel.ProgressBarProgress.Value = 100;
                _viewModel.ProgressBarScanText.Value = "Scanned";
                _viewModel.IsScanning.Value = false;
                // Recomputed after IsScanning turns false, because CanStartCollection depends on
                // it.
                UpdateSelectedProperties();
                // When every row is unreachable, the button is enabled and relabelled so the user
                // can move on; GoNext then records the unresponsive outcome. An empty list does
                // not count as all unreachable.
                if (AllClustersUnreachable())
                {
                    _viewModel.CanStartCollection.Value = true;
                    _viewModel.StartCollectionButton.UpdatableText.Value = "Next";
                }
            });
        }

        private void UpdateSelectedProperties()
        {
            if (_isUpdatingSelection || _viewModel == null)
            {
                return;
            }
            if (_viewModel.ClusterList?.Value == null)
            {
                _viewModel.HasAnySelected.Value = false;
                _viewModel.CanStartCollection.Value = false;
                _viewModel.NoneSelected.Value = true;
                _viewModel.PartialSelected.Value = false;
                _viewModel.AllSelected.Value = false;
                return;
            }
            // Only enabled rows count. For example, with 2 enabled rows and 1 selected, the state
            // is partial, not all and not none.
            var selectable = _viewModel.ClusterList.Value.Where(sslClusterInfo => sslClusterInfo.IsCheckboxEnabled.Value).ToList();
            var selectedCount = selectable.Count(c => c.IsSelected.Value);
            var total = selectable.Count;
            _viewModel.HasAnySelected.Value = selectedCount > 0;
            // Collection stays blocked while a scan is running, even with rows selected.
            _viewModel.CanStartCollection.Value = !_viewModel.IsScanning.Value && selectedCount > 0;
            _viewModel.AllSelected.Value = total > 0 && selectedCount == total;
            _viewModel.NoneSelected.Value = selectedCount == 0;
            _viewModel.PartialSelected.Value = selectedCount > 0 && selectedCount < total;
        }
        
        private void HandleSelectAll()
        {
            if (_viewModel.ClusterList.Value == null || AllClustersUnreachable())
            {
                return;
            }
            _isUpdatingSelection = true;
            // Acts as a toggle: if every enabled row is already selected it clears them all,
            // otherwise it selects them all.
            var newValue = !_viewModel.AllSelected.Value;
            foreach (var item in _viewModel.ClusterList.Value)
            {
                if (item.IsCheckboxEnabled.Value)
                {
                    item.IsSelected.Value = newValue;
                }
            }
            // The guard is lowered before the single recompute, so the flags reflect the final
            // selection.
            _isUpdatingSelection = false;
            UpdateSelectedProperties();
        }

        private void GoBack()
        {
            CleanupScan();
            _controller.GoBack();
        }

        private void GoNext()
        {
            // Checked before the selection, so the unresponsive outcome takes priority and the
            // stored cluster list is left unchanged.
            if (AllClustersUnreachable())
            {
                _stateManager.Add("KubernetesState", KubernetesCompletionState.ClusterUnresponsive);
                CleanupScan();
                _controller.GoNext(true);
                return;
            }
            if (_stateManager.Contains<List<KubernetesClusterInformation>>(_validCluster))
            {
                var currentValidClusters = _stateManager.Get<List<KubernetesClusterInformation>>(_validCluster);
                // Rows are matched back to stored clusters by address, so every stored cluster
                // whose server equals a selected address is kept.
                var selectedAddresses = _viewModel.ClusterList.Value.Where(c => c.IsSelected.Value).Select(c => c.ClusterAddress.Value).ToHashSet();
                var selectedClusters = currentValidClusters.Where(c => selectedAddresses.Contains(c.ClusterServer)).ToList();
                // Overwrites the stored list under the same key, so a later scan of this step
                // builds rows from only the selected clusters.
                _stateManager.Add(_validCluster, selectedClusters);
            }
            CleanupScan();
            _controller.GoNext(false);
        }

        private bool AllClustersUnreachable()
        {
            // A missing or empty list is not treated as all unreachable, so no unresponsive state
            // is recorded for it.
            if (_viewModel.ClusterList?.Value == null || _viewModel.ClusterList.Value.Count == 0)
            {
                return false;
            }
            return _viewModel.ClusterList.Value.All(c => c.Status.Value == ClusterStatus.Unreachable);
        }

        private void CleanupScan()
        {
            // Cancelling first lets in-flight verifications end before the source is disposed.
            // Setting it to null makes repeated calls do nothing.
            _scanCancellationTokenSource?.Cancel();
            _scanCancellationTokenSource?.Dispose();
            _scanCancellationTokenSource = null;
        }

        public void Dispose()
        {
            CleanupScan();
        }
    }
}
