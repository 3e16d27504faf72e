/*
 * Shows progress for a performance collection run, one entry per target. LoadViewModel has to run
 * first; until it does, DataContext is null or of another type, and both update methods return
 * without doing anything. For each report or communication error the service builds a new Targets
 * collection, which replaces the view model's. SignalRunCompleted ends the run and hands over to
 * the next screen.
 */
using System;
using System.Collections.ObjectModel;

using DotNetPLog;

using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Interfaces;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Windows.Collectors.Storage.NetApp;
using SeltaRio.Utility.Enums;


namespace SeltaRio.Controllers.Windows.Collectors
{
    public class PerformanceCollectionProgressController : LinkedListBasePerformanceController<_PerformanceCollectionProgressControl, PerformanceCollectionProgressService>,
                                                           ICollectorRunProgress
    {
        public PerformanceCollectionProgressController() : base(new _PerformanceCollectionProgressControl())
        {
            _service = new PerformanceCollectionProgressService(this);
        }

        public void LoadViewModel()
        {
            _panel.DataContext = _service.GetViewModel();
            // Called after DataContext is set, so the panel refreshes from the new view model.
            _panel.UpdateProgress();
        }

        public override void SetTargetCommunicationError(Target target)
        {
            // This covers no panel, no view model yet, or a view model of a different type.
            if (_panel == null || _panel.DataContext == null || !(_panel.DataContext is PerformanceCollectionProgressViewModel))
                return;

            PerformanceCollectionProgressViewModel VM = (PerformanceCollectionProgressViewModel)_panel.DataContext;
            if (VM == null)
                return;

            // Runs on the caller's thread, unlike UpdateProgress. The service's returned
            // collection replaces the current one.
            ObservableCollection<TargetViewModel> targetVM = _service.SetTargetCommunicationError(target, VM.Targets);
            ((PerformanceCollectionProgressViewModel)_panel.DataContext).Targets = targetVM;
        }

        /// <summary>
        /// Use UI Invoke to show the progress on mainwindow
        /// </summary>
        /// <param name="report"></param>
        public override void UpdateProgress(TargetProgressReport report)
        {
            // The checks run inside the delegate, so they see DataContext as it is when the UI
            // thread runs it, not when the report arrived.
            AppRunner.Invoke(new Action(() =>
            {
                if (_panel == null || _panel.DataContext == null || !(_panel.DataContext is PerformanceCollectionProgressViewModel))
                    return;

                PerformanceCollectionProgressViewModel VM = (PerformanceCollectionProgressViewModel)_panel.DataContext;
                if (VM == null)
                    return;

                ObservableCollection<TargetViewModel> targetVM = _service.UpdateProgress(report, VM.Targets);

                // DataContext is read again after the service call, and the new collection is
                // written to whatever view model is current at that moment.
                PerformanceCollectionProgressViewModel viewModel = (PerformanceCollectionProgressViewModel)_panel.DataContext;
                if (viewModel == null)
                    return;

                viewModel.Targets = targetVM;
            }));
        }
        
        #region ICollectorRunProgress Methods
        public void SignalRunCompleted(ProgressStatus status)
        {
            // Reports the passed status to AppRunner, then clears IsCollecting so
            // another run can start.
            AppRunner.CollectionDone(status);
            // The order matters: the status is reported first, then IsCollecting is cleared, then
            // the service moves to the next screen.
            AppRunner.IsCollecting = false;
            _service.ProgressNextScreen();
        }

        /// <summary>
        /// The executed count is ignored on this screen.
        /// </summary>
        public override void UpdateProgressVMPerformance(int numExecutedVMs) { }
        #endregion
    };
}
