/*
 * Builds and updates the view model shown while a collector run is in progress. GetViewModel must
 * run first: it stores the model in _viewModel, narrows the connection list to targets the target
 * manager also reports, wires the Stop command and writes the hint text into the controller's
 * panel. After that, UpdateProgressVMPerformance writes VM counts into that stored model.
 * UpdateProgress and SetTargetCommunicationError change the Status of one target, matched by
 * Handle through GetTargetViewModel, inside a collection the caller supplies, and return that same
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using DotNetPLog;

using SeltaRio.Controllers;
using SeltaRio.Helper;
using SeltaRio.Models.Classes;
using SeltaRio.Models.ViewModels;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Collectors.SyvoVel;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using SeltaRio.Properties;
using System.Threading;
using SeltaRio.Models.Commands;

namespace SeltaRio.Services.Windows
{
    public class CollectorRunService : BaseModalService
    {
        private CollectorRunController _controller;

        /// <summary>
        /// Set only by GetViewModel, and UpdateProgressVMPerformance dereferences it, so
        /// GetViewModel must be called before any VM progress update or that call throws a
        /// NullReferenceException.
        /// </summary>
        public CollectorRunViewModel _viewModel;

        /// <summary>
        /// Read once at construction. It is one of the conditions for IsGuestVMPerfEnabled and is
        /// the only input to IsToggleVMOn.
        /// </summary>
        private bool _isGuestVMPerfEnabled;

        private bool _vmPerf3Toggle;

        private ConnectionHelper ConnectionInstance => SingeltonBase<ConnectionHelper>.Instance;
        public CollectorRunService(CollectorRunController controller)
        {
            _controller = controller;
            _isGuestVMPerfEnabled = AppRunner.IsFeatureToggleEnabled("10-19_LO-9732_GUESTVMPERF_COLLECTOR");
            _vmPerf3Toggle = AppRunner.IsFeatureToggleEnabled("12-20_LO-24154_VM_PERF_3");
        }

        public CollectorRunViewModel GetViewModel()
        {
            long countVmsUnderPerfCollection = _targetManager.GetCountVMsUnderPerformanceCollection(); // Counts VMs under performance collection

            long totalVmCount = _targetManager.GetTotalVMCount(); // Counts all VMs
            List<TargetViewModel> targets = ConnectionInstance.Targets;

            List<Target> engineTargets = _targetManager.GetTargets();

            // If either the connection list or the engine's target list is null or empty, the
            // screen starts with no targets instead of showing the unfiltered connections.
            if (targets == null || targets.Count < 1 || engineTargets == null || engineTargets.Count < 1)
            {
                targets = new List<TargetViewModel>();
            }
            else
            {
                // Keeps only the connection targets that IsIncludedIn finds in the engine list.
                // For example, three connections of which two are known to the engine leave two
                // rows.
                IEnumerable<TargetViewModel> engineTargetsFound = targets.Where(x => x.IsIncludedIn(engineTargets));

                // The Where query is deferred, so Count() here and ToList() below each run the
                // IsIncludedIn check again. If nothing matches, the result is also an empty list.
                if (engineTargetsFound == null || engineTargetsFound.Count() < 1)
                {
                    targets = new List<TargetViewModel>();
                }
                else
                {
                    targets = engineTargetsFound.ToList();
                }
            }

            // ProjectedEndTime is start plus the configured duration, so a 10:00 start with a
            // two-hour duration projects 12:00. TimeRemaining, ServerCount and DiskNodes get
            // labels only. VMsScanned's label embeds the current performance-collection count, and
            // its value is filled later. The guest VM section is enabled only when the toggle is
            // on, the collection type is SyvoVel, the output is not InventoryMode and at least one
            // VM is under performance collection.
            _viewModel = new CollectorRunViewModel
            {
                CollectorRunName = new StringField { Label = Strings.GetString(Strings.StringIndex.CollectorRunName), Value = _targetManager.GetCRName() },
                StartTime = new Field<DateTime>() { Label = Strings.GetString(Strings.StringIndex.CollectorRunStartTime), Value = AppRunner.StartTime },
                ProjectedEndTime = new Field<DateTime>() { Label = Strings.GetString(Strings.StringIndex.CollectorRunProjectedEndTime), Value = AppRunner.StartTime + AppRunner.Settings.Duration },
                TimeRemaining = new Field<TimeSpan>() { Label = Strings.GetString(Strings.StringIndex.CollectorRunStatusTimeRemaining) },
                RemoteAndLocalConnections = new Field<int>() { Label = Strings.GetString(Strings.StringIndex.CollectorRunRemoteAndLocalConnections), Value = _targetManager.GetRemoteTargetCount() + _targetManager.GetLocalTargetCount() },
                ServerCount = new Field<int>() { Label = Strings.GetString(Strings.StringIndex.CollectorRunStatusServerCount) },
                DiskNodes = new Field<int>() { Label = Strings.GetString(Strings.StringIndex.CollectorRunStatusDiskNodesCount) },
                ConnectedToWebService = new Field<bool>() { Label = Strings.GetString(Strings.StringIndex.CollectorRunConnectedToWebService), Value = AppRunner.WebServiceConnected },
                TargetsOK = new Field<int>() { Label = Strings.GetString(Strings.StringIndex.CollectorRunTargetsOK), Value = 0 },
                TargetsError = new Field<int>() { Label = Strings.GetString(Strings.StringIndex.CollectorRunTargetsError), Value = 0 },
                TargetColumnHeader = Strings.GetString(Strings.StringIndex.CollectorRunTargetsTargetColumnHeader),
                StatusColumnHeader = Strings.GetString(Strings.StringIndex.CollectorRunTargetsStatusColumnHeader),
                ServerCountColumnHeader = Strings.GetString(Strings.StringIndex.CollectorRunTargetsServerCountColumnHeader),
                DiskNodeCountColumnHeder = Strings.GetString(Strings.StringIndex.CollectorRunTargetsDiskNodeCountColumnHeader),
                Hint = string.Format(Strings.GetString(Strings.StringIndex.CollectorRunHint), _targetManager.GetMetaFileAppUrl()), // Out put hyperlinks
                StandardCollection = Strings.GetString(Strings.StringIndex.CollectorRunStandardCollection),
                VMPerformanceCollection = Strings.GetString(Strings.StringIndex.CollectorRunVMPerformanceCollection),
                VMsScanned = new Field<long> { Label = string.Format(Strings.GetString(Strings.StringIndex.CollectorRunVMPerformanceCollectionVMCount), countVmsUnderPerfCollection) },
                TimeRemainingProgressBar = Strings.GetString(Strings.StringIndex.CollectorRunStatusTimeRemaining),
                GuestVMPerformanceProgress = new Field<double>() { Value = 0 },
                TotalVMs = new Field<long>() { Label = string.Format(Strings.GetString(Strings.StringIndex.VMs_Scanned)), Value = totalVmCount },
                TotalVMsWithPerformance = new Field<long>() { Label = string.Format(Strings.GetString(Strings.StringIndex.VMs_With_Performance)), Value = countVmsUnderPerfCollection },
                StopButtonText = Strings.GetString(Strings.StringIndex.CollectorRunStopButton),
                Targets = new ObservableCollection<TargetViewModel>(targets),
                TargetCountSelected = Strings.GetString(Strings.StringIndex.CollectorRunTargetCountSelected),
                IsGuestVMPerfEnabled = new Field<bool> { Value = _isGuestVMPerfEnabled && AppRunner.Settings.CurrentCollectionType == CollectionType.SyvoVel && AppRunner.Settings.OutputOption != CollectorRunOutputOptions.InventoryMode && countVmsUnderPerfCollection > 0 },
                IsToggleVMOn = new Field<bool> { Value = _isGuestVMPerfEnabled }
            };

            _viewModel.VmPerf3Toggle = _vmPerf3Toggle;

            // The VM progress bar is shown only when the configured duration is exactly ten
            // minutes; a 9.5 or 60 minute run hides it.
            _viewModel.DisplayVmProgressBar = (AppRunner.Settings.Duration.TotalMinutes == 10);
            _viewModel.VMPerformanceCollection3 = Strings.GetString(Strings.StringIndex.CollectorRunVMPerformanceCollection3);


            // Stop can execute only while primary collection progress is below 100, so the button
            // is disabled once collection reaches 100.
            Predicate<object> RunTasks = new Predicate<object>(x => this._viewModel.PrimaryCollectionProgress < 100);
            Action<object> terminateTaskProcedure = new Action<object>(
                x =>
                {
                    // The token source is looked up under "Cancellation_Token" at the moment Stop
                    // is pressed. It is cancelled first, and only then is the collector cancelled
                    // through AppRunner.
                    CancellationTokenSource cancellationTokenSource = (CancellationTokenSource)WorkloadsDataContext.GetValue("Cancellation_Token");
                    cancellationTokenSource.Cancel();

                    AppRunner.CancelCollector();
                });
            _viewModel.Stop = new RelayCommand(RunTasks, terminateTaskProcedure);

            // Renders the hint, already formatted with the application URL, into the panel's text
            // block with its links. The controller's panel must therefore exist when GetViewModel
            // runs.
            _controller.Panel.txBlHint.AddTextWithLinks(_viewModel.Hint);

            return _viewModel;
        }

        /// <summary>
        /// Updates view model progress with VMPerformance
        /// </summary>
        /// <param name="numProcessedVms"></param>
        public void UpdateProgressVMPerformance(long numProcessedVms)
        {
            _viewModel.VMsScanned.Value = numProcessedVms;

            // The total is fetched again on each call, so the percentage follows the manager's
            // current count rather than the one read in GetViewModel.
            long countVmsUnderPerfCollection = _targetManager.GetCountVMsUnderPerformanceCollection();
            if (countVmsUnderPerfCollection > 0)
            {
                // The percentage is computed in long arithmetic before it is stored as a double,
                // so fractions are cut off. For example, 30 of 120 gives 3000 / 120 = 25, and 7 of
                // 30 gives 700 / 30 = 23. When the total is zero, the previous percentage is left
                // as it was.
                _viewModel.GuestVMPerformanceProgress.Value = (numProcessedVms * 100) / countVmsUnderPerfCollection;
            }
        }

        public ObservableCollection<TargetViewModel> UpdateProgress(TargetProgressReport report, ObservableCollection<TargetViewModel> existingTargets)
        {
            // A missing report, a missing report target, or a null or empty collection returns the
            // input untouched.
            if (report == null || report.Target == null || existingTargets == null || existingTargets.Count() < 1)
            {
                return existingTargets;
            }

            TargetViewModel targetViewModel = GetTargetViewModel(report.Target, existingTargets);

            if (targetViewModel == null)
            {
                return existingTargets;
            }
            else
            {
                // The matching item is changed in place, and the same collection instance is
                // handed back.
                targetViewModel.Status = report.TargetStatus;

                return existingTargets;
            }
        }

        public ObservableCollection<TargetViewModel> SetTargetCommunicationError(Target target, ObservableCollection<TargetViewModel> existingTargets)
        {
            // Uses the same guards as UpdateProgress, but always writes TargetStatus.error instead
            // of a reported status.
            if (target == null || existingTargets == null || existingTargets.Count() < 1)
            {
                return existingTargets;
            }

            TargetViewModel targetViewModel = GetTargetViewModel(target, existingTargets);

            if (targetViewModel == null)
            {
                return existingTargets;
            }
            else
            {
                targetViewModel.Status = TargetStatus.error;

                return existingTargets;
            }
        }

        private TargetViewModel GetTargetViewModel(Target target, ObservableCollection<TargetViewModel> existingTargets)
        {
            if (target == null || existingTargets == null || existingTargets.Count() < 1)
            {
                return null;
            }

            // Matches by Handle and returns the first hit, so with duplicate handles only the
            // earliest item is updated. No match returns null, which both callers treat as nothing
            // to change.
            return existingTargets.FirstOrDefault(x => x.Handle == target.Handle);
        }
    }
}
