/*
 * Runs the modal that lists the servers found by an Active Directory scan and lets the user pick
 * which ones to connect to. GetViewModel wraps the scan results and wires commands for toggling
 * one row, toggling all rows, OK and Cancel. EvaluateSingleToggle and EvaluateToggleAllResults
 * keep the select-all flag and the row flags consistent in both directions. OK closes the modal
 * and hands the scan results, rebuilt from the selection, to the callback, which continues the
 * connection process.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.ConnectViaADControllers;
using SeltaRio.Controllers.Windows.Collectors.SyvoVel;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Modals.Base;
using SeltaRio.ViewModels.Modals.ConnectViaADViewModels;
using System;
using System.Linq;

namespace SeltaRio.Services.Modals.ConnectViaADServices
{
    public class ADSearchResultsService : BaseModalService
    {
        private ADSearchResultsController _controller;
        private IActiveDirectoryConnectionCallback activeDirectoryConnectionCallback;

        public ADSearchResultsService(ADSearchResultsController controller, IActiveDirectoryConnectionCallback activeDirectoryConnectionCallback)
        {
            _controller = controller;
            this.activeDirectoryConnectionCallback = activeDirectoryConnectionCallback;
        }

        public ADSearchResultsViewModel GetViewModel(ActiveDirectoryScanResults scanResults)
        {
            ADSearchResultsViewModel viewModel = new ADSearchResultsViewModel(scanResults)
            {
                Title = Strings.GetString(Strings.StringIndex.ModalConnectViaADSearchResultsTitle),
                Notes = Strings.GetString(Strings.StringIndex.ModalConnectViaADNote),
                ServerNameColumnHeader = Strings.GetString(Strings.StringIndex.ServerName),
                OperatingSystemColumnHeader = Strings.GetString(Strings.StringIndex.OperatingSystem),
                OkButtonText = Strings.GetString(Strings.StringIndex.OK),
                CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel)
            };

            Action<ADScanResultViewModel> toggleSingleResultAction = delegate (ADScanResultViewModel m)
            {
                EvaluateSingleToggle(m, viewModel);
            };

            viewModel.ToggleResultIsSelected = new RelayCommand<ADScanResultViewModel>(toggleSingleResultAction);

            Action<object> toggleAllResultsAction = delegate (object x)
            {
                EvaluateToggleAllResults(viewModel);
            };

            viewModel.ToggleAllResultsSelected = new RelayCommand(toggleAllResultsAction);

            Predicate<object> okCanExecuteAction = delegate (object x)
            {
                // OK is enabled only while at least one row is selected, so an empty selection
                // cannot be submitted.
                return viewModel.Results.FirstOrDefault(y => y.IsSelected) != null;
            };

            Action<object> okAction = delegate (object x)
            {
                ReturnSelectedResultsToStepController(viewModel);
            };

            // The predicate comes first, so the command's availability follows the row selections.
            viewModel.OK = new RelayCommand(okCanExecuteAction, okAction);

            Action<object> cancelAction = delegate (object x)
            {
                _controller.CloseModal();
            };

            viewModel.Cancel = new RelayCommand(cancelAction);

            return viewModel;
        }

        /// <summary>
        /// Uses the row's current IsSelected: unchecking any row clears select-all, and checking
        /// one sets it only when no row is still unchecked, for example 3 of 3 checked gives true
        /// and 2 of 3 gives false.
        /// </summary>
        private void EvaluateSingleToggle(ADScanResultViewModel result, ADSearchResultsViewModel viewModel)
        {
            if (!result.IsSelected)
            {
                viewModel.AllResultsSelected = false;
            }
            else
            {
                viewModel.AllResultsSelected = viewModel.Results.FirstOrDefault(x => !x.IsSelected) == null;
            }
        }

        private void EvaluateToggleAllResults(ADSearchResultsViewModel viewModel)
        {
            // Copies the select-all flag onto every row; ToList supplies a List so that ForEach
            // can be called on it.
            viewModel.Results.ToList().ForEach(x => x.IsSelected = viewModel.AllResultsSelected);
        }

        private void ReturnSelectedResultsToStepController(ADSearchResultsViewModel viewModel)
        {
            // The modal is closed first; the rebuilt results come from the view model's current
            // selection and start the auto-connect process through the callback.
            _controller.CloseModal();
            ActiveDirectoryScanResults update = viewModel.UpdateScanResults();
            activeDirectoryConnectionCallback.InitializeADAutoConnectProcess(update);
        }
    }
}
