/*
 * Drives the modal that shows performance collection progress. It builds a view model listing the
 * connected targets that pass IsIncludedIn against the engine's target list, along with start and
 * projected end times and a stop command. Progress reports and communication errors find the
 * matching target entry by handle and set its status in place. When collection is done,
 * ProgressNextScreen loads the run progress view model, starts packaging or uploading based on the
 * configured output option, and tells the controller to move to the next screen.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Modals.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;

namespace SeltaRio.Services.Windows.Collectors.Storage.NetApp
{
    public class PerformanceCollectionProgressService : BaseModalService
    {
        /// <summary>
        /// Holds the view model built by the latest GetViewModel call; each call replaces it.
        /// </summary>
        PerformanceCollectionProgressViewModel _viewModel;
        /// <summary>
        /// Used to advance to the next screen once packaging, uploading or backup has been started.
        /// </summary>
        PerformanceCollectionProgressController _performanceCollectionProgressController;

        ConnectionHelper ConnectionInstance
        {
            // Reads the shared singleton on every access instead of caching it.
            get { return ConnectionHelper.Instance; }
        }

        public PerformanceCollectionProgressService(PerformanceCollectionProgressController controller) 
        {
            _performanceCollectionProgressController = controller;
        }

        /// <summary>
        /// get the view model
        /// </summary>
        public PerformanceCollectionProgressViewModel GetViewModel()
        {
            var targets = ConnectionInstance.Targets;
            var engineTargets = _targetManager.GetTargets();
            // If either source list is null or empty, an empty list is shown, so the
            // ObservableCollection below is always built from a non-null list.
            if (targets == null || targets.Count < 1 || engineTargets == null || engineTargets.Count < 1)
            {
                targets = new List<TargetViewModel>();
            }
            else {
                // Keeps only connection targets that IsIncludedIn accepts against the engine's
                // list; this deferred query is run once by Count and again by ToList.
                var includedTargets = targets.Where(x => x.IsIncludedIn(engineTargets));
                if (includedTargets == null || includedTargets.Count() < 1)
                {
                    targets = new List<TargetViewModel>();
                }
                else
                {
                    targets = includedTargets.ToList();
                }
            }

            // Projected end is start plus the configured duration; for example, a 9:15 AM start
            // with a two-hour duration shows 11:15 AM.
            var endTime = AppRunner.StartTime.Add(AppRunner.Settings.Duration);

            // Both times use the "hh" 12-hour format with an AM/PM marker.
            _viewModel = new PerformanceCollectionProgressViewModel()
            {
                StartTimeLabel = Strings.GetString(Strings.StringIndex.START_TIME_LABEL),
                ProjectedEndTimeLabel = Strings.GetString(Strings.StringIndex.PROJECTED_END_TIME_LABEL),
                TimeRemainingLabel = Strings.GetString(Strings.StringIndex.TIME_REMAINING_LABEL),
                StatusHeaderLabel = Strings.GetString(Strings.StringIndex.STATUS_LABEL),
                ClusterHeaderLabel = Strings.GetString(Strings.StringIndex.CLUSTER_LABEL),
                StopButtonText = Strings.GetString(Strings.StringIndex.STOP_BUTTON),
                Targets = new ObservableCollection<TargetViewModel>(targets),
                StartTime = AppRunner.StartTime.ToString("MM/dd/yyyy, hh:mm tt (zzz)"),
                EndTime = endTime.ToString("MM/dd/yyyy, hh:mm tt (zzz)")
            };

            // set up action button delegates
            Action<object> stopAction = x => StopCollection();
            // The command parameter is ignored; pressing Stop only forwards to
            // AppRunner.StopCollector.
            _viewModel.StopButtonAction = new RelayCommand(stopAction);

            return _viewModel;
        }

        /// <summary>
        /// Set the target communication as error.
        /// </summary>
        public ObservableCollection<TargetViewModel> SetTargetCommunicationError(Target target, ObservableCollection<TargetViewModel> existingTargets) {
            // With nothing to match against, the collection is returned untouched.
            if(target == null || existingTargets == null || existingTargets.Count < 1)
            {
                return existingTargets;
            }

            return UpdateTargetViewModelStatus(target, existingTargets, TargetStatus.FAILED);

        }

        /// <summary>
        /// update progress for displaying in the modal
        /// </summary>
        public ObservableCollection<TargetViewModel> UpdateProgress(TargetProgressReport report, ObservableCollection<TargetViewModel> existingTargets)
        {
            if (report == null || report.Target == null|| existingTargets == null || existingTargets.Count() < 1)
            {
                return existingTargets;
            }
            // Copies the reported status onto the entry whose handle matches the report's target.
            return UpdateTargetViewModelStatus(report.Target, existingTargets, report.TargetStatus);
        }

        // stop collection
        void StopCollection()
        {
            AppRunner.StopCollector();
        }

        /// <summary>
        /// kick off tasks based on the configured collection output
        /// </summary>
        public void ProgressNextScreen()
        {
            // The run progress view model is loaded for the chosen option before any task is
            // started.
            AppRunner.Settings.CollectorRunProgressController.LoadViewModel(AppRunner.Settings.OutputOption);
            switch (AppRunner.Settings.OutputOption)
            {
                case Utility.Enums.CollectorRunOutputOptions.CreatePackage:
                case Utility.Enums.CollectorRunOutputOptions.Backup:
                    // CreatePackage and Backup share this path, both passing false as the second
                    // argument.
                    _targetManager.BeginCreatingSiokitPackageFile(AppRunner.Settings.SIOKITName, false);
                    break;
                case Utility.Enums.CollectorRunOutputOptions.UploadNow:
                case Utility.Enums.CollectorRunOutputOptions.UploadKit:
                    _targetManager.BeginUploadingTargetDataToWebApi(AppRunner.Settings.ProjectName);
                    break;
                // Any other option starts no task, but the controller still advances below.
                default:
                    break;
            }

            // Runs as soon as the chosen Begin call returns.
            _performanceCollectionProgressController.GoNext(false, null);
        }

        /// <summary>
        /// Starts an upload whatever the configured output option is, then advances.
        /// </summary>
        public void UploadCollection()
        {
            AppRunner.Settings.CollectorRunProgressController.LoadViewModel(AppRunner.Settings.OutputOption);
            _targetManager.BeginUploadingTargetDataToWebApi(AppRunner.Settings.ProjectName);
            _performanceCollectionProgressController.GoNext(false, null);
        }

        /// <summary>
        /// Runs a local data backup in place of packaging or uploading, then advances.
        /// </summary>
        void CreateFile()
        {
            AppRunner.Settings.CollectorRunProgressController.LoadViewModel(AppRunner.Settings.OutputOption);
            AppRunner.BackupData();
            _performanceCollectionProgressController.GoNext(false, null);
        }

        /// <summary>
        /// Changes the matched item in place and returns the same collection instance, so items are
        /// never added or removed; an unknown handle leaves every entry unchanged.
        /// </summary>
        ObservableCollection<TargetViewModel> UpdateTargetViewModelStatus(Target target, ObservableCollection<TargetViewModel> existingTargets, TargetStatus targetStatus)
        {
            var targetViewModel = GetTargetViewModel(target, existingTargets);
            if (targetViewModel == null)
            {
                return existingTargets;
            }
            targetViewModel.Status = targetStatus;
            return existingTargets;
        }

        /// <summary>
        /// get the target view model by handle
        /// </summary>
        TargetViewModel GetTargetViewModel(Target target, ObservableCollection<TargetViewModel> existingTargets)
        {
            if (target == null || existingTargets == null || existingTargets.Count() < 1)
            {
                return null;
            }
            // Matching is by Handle alone; if handles repeat, only the first entry is updated.
            return existingTargets.FirstOrDefault(x => x.Handle == target.Handle);
        }
    }
}
