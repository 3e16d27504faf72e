/*
 * Lists the servers a directory scan found and lets the user choose which to connect. Each row
 * toggle recomputes the select-all flag, the select-all toggle copies that flag to every row, and
 * OK stays disabled until at least one row is selected. OK closes the dialog and then passes the
 * view model's updated scan results to the callback's InitializeADAutoConnectProcess; cancel only
 * closes.
 */
using DotNetPLog;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Properties;
using System;
using System.Linq;
using SeltaRio.Controllers.Windows.Collectors.SyvoVel;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Controllers.Modals.ConnectViaADControllers;

using SeltaRio.Models.ViewModels.Modals.ConnectViaADViewModels;
namespace SeltaRio.Services.Modals.ConnectViaADServices
{
    public class ADSearchResultsService : BaseModalService
    {
        private ADSearchResultsController _controller;
        /// <summary>
        /// Receives the updated scan results when OK is pressed.
        /// </summary>
        IActiveDirectoryConnectionCallback activeDirectoryConnectionCallback;

        public ADSearchResultsService(ADSearchResultsController controller, IActiveDirectoryConnectionCallback activeDirectoryConnectionCallback )
        {
            this._controller = controller;
            this.activeDirectoryConnectionCallback = activeDirectoryConnectionCallback;
        }

        public ADSearchResultsViewModel GetViewModel(ActiveDirectoryScanResults scanResults)
        {
            ADSearchResultsViewModel viewModel = new ADSearchResultsViewModel(scanResults)
            {
                Title = Resources.ADSearchResults_Window_Title,
                Notes = Resources.ADSearchResults_Window_Notes,
                ServerNameColumnHeader = Resources.ADSearchResults_Columns_ServerName_Label,
                OperatingSystemColumnHeader = Resources.ADSearchResults_Columns_OperatingSystem_Label,
                OkButtonText = Resources.General_Buttons_OK,
                CancelButtonText = Resources.General_Buttons_Cancel
            };

            // Not easily bound to a column definition in the DataTabel prototype, so using this technique.
            Action<ADScanResultViewModel> toggleIsSelected = m => EvaluateSingleToggle(m, viewModel);
            viewModel.ToggleResultIsSelected = new RelayCommand<ADScanResultViewModel>(toggleIsSelected);

            // Toggles all obects in the list.
            Action<object> toggleAll = x => EvaluateToggleAllResults(viewModel);
            viewModel.ToggleAllResultsSelected = new RelayCommand(toggleAll);

            // Enabled as soon as any result is selected; with an empty list it never enables.
            Predicate<object> okPred = x => viewModel.Results.FirstOrDefault(y => y.IsSelected) != null;
            Action<object> okAction = x => ReturnSelectedResultsToStepController(viewModel);
            viewModel.OK = new RelayCommand(okPred, okAction);

            // OK to let the user know AD scan results cannot be saved after a cancelation occurs- The target set must be recreated
            Action<object> cancel = x => _controller.CloseModal();
            viewModel.Cancel = new RelayCommand(cancel);

            return viewModel;
        }

        private void EvaluateSingleToggle(ADScanResultViewModel result, ADSearchResultsViewModel viewModel)
        {
            // Reads IsSelected as it stands when the command runs; unselecting any row always
            // clears the select-all flag.
            if (!result.IsSelected)
            {
                viewModel.AllResultsSelected = false;
                return;
            }

            // After a selection, the flag is set only when no unselected row remains. For example,
            // with three rows and two already selected, selecting the third sets it to true.
            viewModel.AllResultsSelected = viewModel.Results.FirstOrDefault(x => x.IsSelected == false) == null;
        }

        private void EvaluateToggleAllResults(ADSearchResultsViewModel viewModel)
        {
            // Every row takes the current AllResultsSelected value, working over a ToList copy of
            // the results.
            viewModel.Results.ToList().ForEach(x => x.IsSelected = viewModel.AllResultsSelected);
        }

        private void ReturnSelectedResultsToStepController(ADSearchResultsViewModel viewModel)
        {
            // The dialog closes before the results are gathered and handed on.
            _controller.CloseModal();

            var updatedScanResults = viewModel.UpdateScanResults();
            // The callback gets the results from UpdateScanResults, not the scan results the
            // dialog was built from.
            activeDirectoryConnectionCallback.InitializeADAutoConnectProcess(updatedScanResults);
        }
    }
}
