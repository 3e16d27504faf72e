/*
 * Drives the main window while collection runs. The service builds the view model that
 * LoadViewModel binds, and progress callbacks then rebuild the target list through the service.
 * UpdateProgress and UpdateProgressVMPerformance run their work through AppRunner.Invoke. They
 * leave the window untouched until a CollectorRunViewModel is bound, so LoadViewModel must run
 * first. UpdateProgress also recounts OK and Error targets and sets the web-service indicator.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Models.ViewModels;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Windows;
using DotNetPLog;
using System.Collections.ObjectModel;
using System.Linq;

using SeltaRio.SyvoVel.CollectorRun;
namespace SeltaRio.Controllers
{
    public class CollectorRunController : LinkedListBasePerformanceController<MainWindow, CollectorRunService>
    {
        public CollectorRunController() : base(new MainWindow())
        {
            _service = new CollectorRunService(this);
        }

        /// <summary>
        /// The DataContext must be set before UpdatePrimaryCollectionProgress runs, and before any
        /// progress callback, because those return early while no view model is bound.
        /// </summary>
        public void LoadViewModel()
        {
            _panel.DataContext = _service.GetViewModel();
            _panel.UpdatePrimaryCollectionProgress();
        }

        public override void UpdateProgressVMPerformance(int numExecutedVMs)
        {
            AppRunner.Invoke(() =>
            {
                if ((CollectorRunViewModel)_panel.DataContext == null)
                {
                    return;
                }

                _service.UpdateProgressVMPerformance(numExecutedVMs);
            });
        }

        public override void UpdateProgress(TargetProgressReport report)
        {
            AppRunner.Invoke(() =>
            {
                // The global connection flag is updated before the view-model checks, so it still
                // changes when no run view model is loaded.
                AppRunner.WebServiceConnected = report.WebServiceStatus == WebServiceStatus.Connected;

                if (_panel == null || _panel.DataContext == null || !(_panel.DataContext is CollectorRunViewModel))
                {
                    return;
                }

                var viewModel = (CollectorRunViewModel)_panel.DataContext;

                if (viewModel == null)
                {
                    return;
                }

                // The service returns the list to display; the counts below are taken from this
                // returned list, not the old one.
                ObservableCollection<TargetViewModel> updatedTargetList = _service.UpdateProgress(report, viewModel.Targets);

                var vm = (CollectorRunViewModel)_panel.DataContext;

                if (vm == null)
                {
                    return;
                }

                // For example, three OK targets, one Error target and two with other statuses give
                // TargetsOK 3 and TargetsError 1; the other two are counted in neither.
                vm.TargetsOK.Value = updatedTargetList.Where(w => w.Status == TargetStatus.OK).Count();
                vm.TargetsError.Value = updatedTargetList.Where(w => w.Status == TargetStatus.Error).Count();
                vm.Targets = updatedTargetList;

                // The connected indicator can only be true under IsSyvoVel; otherwise it is
                // forced to false whatever the report says.
                if (AppRunner.Settings.IsSyvoVel)
                {
                    vm.ConnectedToWebService.Value = report.WebServiceStatus == WebServiceStatus.Connected;
                }
                else
                {
                    vm.ConnectedToWebService.Value = false;
                }
            });
        }

        /// <summary>
        /// Unlike the progress methods, this is not wrapped in AppRunner.Invoke, and it replaces
        /// Targets without recomputing TargetsOK or TargetsError.
        /// </summary>
        public override void SetTargetCommunicationError(Target target)
        {
            if (_panel == null || _panel.DataContext == null || !(_panel.DataContext is CollectorRunViewModel))
            {
                return;
            }

            var viewModel = (CollectorRunViewModel)_panel.DataContext;
            if (viewModel == null)
            {
                return;
            }

            ObservableCollection<TargetViewModel> updatedTargetList = _service.SetTargetCommunicationError(target, viewModel.Targets);

            ((CollectorRunViewModel)_panel.DataContext).Targets = updatedTargetList;
        }
    }
}
