/*
 * Drives the Dossier "scan in progress" page: it builds the page's view model, keeps a reference
 * to it, and updates one row per path as the collector reports progress. SetPaths must run after
 * GetViewModel, because it replaces the row collection on the stored view model. PathCallBack2
 * finds a row by a case-insensitive path match and writes status, size and file count inside
 * AppRunner.Invoke. The Cancel button opens a confirmation modal; choosing Yes cancels the shared
 * CancellationTokenSource, which ResetCancellationToken must have created first. ScanViewModel and
 * PathScanInfo hold the observable values the page binds to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using SeltaRio.Controllers.Modals.Dossier;
using SeltaRio.Controllers.Windows.Collectors.Dossier;
using SeltaRio.Models.ViewModels;
using SeltaRio.Models.ViewModels.Collectors.Dossier;
using SeltaRio.Models.ViewModels.Modals.Dossier;
using SeltaRio.Utility;
using SeltaRio.Utility.CustomObjects;
using DotNetPLog;
using GartaTro.AssetType.Dossier.Models;
using GartaTro.AssetType.Dossier.Orchestrator.Models;
using GartaTro.Collector.Common.Enum;

namespace SeltaRio.Services.Windows.Collectors.Dossier
{
    [ExcludeFromCodeCoverage]
    public class ScanService
    {
        private ScanController _scanController;
        private readonly Dictionary<string, DossierCallbackAction> _pathUpdates;
        private readonly object _pathUpdateLock = new object();

        /// <summary>
        /// Returns null until ResetCancellationToken has been called, and returns a new source
        /// after each later reset.
        /// </summary>
        public CancellationTokenSource CancellationToken => _cancellationToken;

        /// <summary>
        /// Non-null only while the confirmation dialog is up: CancelCollection sets it just before
        /// ShowDialogModal and clears it after that call returns.
        /// </summary>
        public DossierCancelConfirmationController CancelConfirmationController => _cancelConfirmationController;


        private DossierCancelConfirmationController _cancelConfirmationController;
        private CancellationTokenSource _cancellationToken;
        
        private ScanViewModel _viewModel;

        public ScanService(ScanController scanController)
        {
            _scanController = scanController;
            _pathUpdates = new Dictionary<string, DossierCallbackAction>();
        }

        public ScanViewModel GetViewModel()
        {
            var vm = new ScanViewModel
            {
                Title = "Scan in Progress",
                PathHeader = "Path",
                FilesHeader = "Files",
                SizeHeader = "Size",
                StatusHeader = "Status"
            };

            // Button Options
            vm.Cancel = new ButtonObject();
            vm.Cancel.Text = Strings.GetString(Strings.StringIndex.Cancel);
            vm.Cancel.Name = "ScanCancel";
            vm.Cancel.SetCommand(x => { CancelCollection(); });

            vm.Next = new ButtonObject();
            vm.Next.Text = Strings.GetString(Strings.StringIndex.Next);
            vm.Next.Name = "ScanNext";
            // This button goes straight to the controller; the error check in this class's GoNext
            // method does not run here.
            vm.Next.SetCommand(x => { _scanController.GoNext(); });

            // needs to configured, to succeed, so force the wizard to be gated.
            vm.Next.IsDisabled.Value = true;

            // Keep a ref to the viewModel, so that we can do state managmenet with it.
            _viewModel = vm;
            return vm;
        }

        public void SetPaths(IEnumerable<string> paths)
        {
            // A new collection replaces any earlier rows. Each path starts at status None with
            // that status's description text. If the same path appears twice, it gets two rows,
            // but callbacks update only the first, because the lookup uses FirstOrDefault.
            _viewModel.PathScanInfo.Value = new ObservableCollection<PathScanInfo>();
            foreach (var path in paths)
            { 
                PathScanInfo pathInfo = new PathScanInfo
                {
                    Path = path,
                };
                pathInfo.Status.Value = PathCollectionStatus.None;
                pathInfo.StatusText.Value = pathInfo.Status.Value.GetEnumDescription();

                _viewModel.PathScanInfo.Value.Add(pathInfo);
            }
        }

        /// <summary>
        /// If any path finished with errors, this only enables Next, so the user can see the errors
        /// and move on by hand. Otherwise the wizard advances at once.
        /// </summary>
        public void GoNext()
        {
            if (_viewModel.PathScanInfo.Value.Any(a => a.Status.Value == PathCollectionStatus.CompletedWithErrors))
            {
                _viewModel.Next.IsDisabled.Value = false;
            }
            else
            {
                _scanController.GoNext();
            }
        }
        public void PathCallBack2(DossierCallbackAction callBackReport)
        {
            {
                var path = callBackReport.Path;
                // Matching ignores case, so "C:\Data" and "c:\data" update the same row. Reports
                // for a path with no row are dropped.
                var pathInfo = _viewModel.PathScanInfo.Value.FirstOrDefault(f => f.Path.Equals(path, StringComparison.InvariantCultureIgnoreCase));
                if (pathInfo == null)
                {
                    return;
                }

                // Only the writes to the bound values are wrapped in AppRunner.Invoke. The row
                // lookup above runs on the caller's thread.
                AppRunner.Invoke(() =>
                {
                    pathInfo.Status.Value = callBackReport.Status;
                    pathInfo.StatusText.Value = callBackReport.Status.GetEnumDescription();
                    StorageSizeUnit unit;
                    // The size is shown as the converted number followed by the unit the converter
                    // picks through its out parameter, using a factor of 1000 rather than 1024.
                    pathInfo.Size.Value = $"{UnitLimitConverter.Convert(callBackReport.TotalSize, StorageSizeUnit.Bytes, out unit, 1000)} {unit}";
                    pathInfo.Files.Value = callBackReport.TotalFileCount.ToString();
                });
            }
            
        }

        public void ResetCancellationToken()
        {
            // Must run before the Cancel button is used, because CancelCollection reads
            // IsCancellationRequested on this field.
            _cancellationToken = new CancellationTokenSource();
        }

        private void CancelCollection()
        {
            // Once cancellation has been requested, further clicks return here, so a second dialog
            // never opens.
            if (_cancellationToken.IsCancellationRequested)
                return;

            var confirmCancel = new DossierCancelConfirmationController();

            var modalViewModel = new DossierCancelConfirmationViewModel();
            // Only Yes is wired here. Closing the modal any other way leaves the token untouched
            // and the scan keeps running.
            modalViewModel.YesButton.SetCommand(y =>
            {
                // The wait cursor is shown before cancelling, so the user gets feedback while the
                // scan winds down. The modal is closed last.
                WaitCursor.DisplayWaitCursor();
                _cancellationToken.Cancel();
                confirmCancel.CloseModal();
            });

            confirmCancel.SetDataContext(modalViewModel);
            _cancelConfirmationController = confirmCancel;
            confirmCancel.ShowDialogModal();
            _cancelConfirmationController = null;
        }
    }

    [ExcludeFromCodeCoverage]
    public class ScanViewModel
    {
        /// <summary>
        /// The wrapper exists from the start, but its Value stays null until SetPaths fills it.
        /// </summary>
        public ScanViewModel()
        {
            PathScanInfo = new NotifyObject<ObservableCollection<PathScanInfo>>();
        }

        public string Title { get; set; }
        public string PathHeader { get; set; }
        public string FilesHeader { get; set; }
        public string SizeHeader { get; set; }
        public string StatusHeader { get; set; }
        public NotifyObject<ObservableCollection<PathScanInfo>> PathScanInfo { get; set; }
        public ButtonObject Cancel { get; set; }
        public ButtonObject Next { get; set; }
    }

    public class PathScanInfo
    {
        /// <summary>
        /// Every wrapper is created here, so bindings and PathCallBack2 can set .Value without null
        /// checks.
        /// </summary>
        public PathScanInfo()
        {
            Status = new NotifyObject<PathCollectionStatus>();
            StatusText = new NotifyObject<string>();
            Files = new NotifyObject<string>();
            Size = new NotifyObject<string>();
        }
        public string Path { get; set; }
        public NotifyObject<string> Files { get; set; }
        public NotifyObject<string> Size { get; set; }
        public NotifyObject<PathCollectionStatus> Status { get; set; }
        public NotifyObject<string> StatusText { get; set; }
    }
}
