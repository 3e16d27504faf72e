/*
 * Builds the data collection options step, where the user chooses configuration and performance
 * collection or configuration only, and records that choice when moving on. GetViewModel fills the
 * labels from the string table and wires three actions: Back goes to the controller's GoBack,
 * Cancel fully resets the collector and clears file selections and credentials, and Next runs
 * GoNextStep. GoNextStep copies the final check state into the shared settings and into the state
 * manager before asking the controller for the next step, so the choice is stored in both places
 * before navigation.
 */
using DotNetPLog;
using SeltaRio.Controllers.Base;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Modals.Base;
using Strings = DotNetPLog.Strings;

namespace SeltaRio.Services.Collectors.Shared
{
    public class PerformanceConfigSelectionService : BaseModalService
    {
        private readonly LinkedListBaseController _performanceConfigSelectionController;
        private readonly StateManager _stateManager;

        public PerformanceConfigSelectionService(LinkedListBaseController controller, StateManager stateManager)
        {
            _stateManager = stateManager;
            _performanceConfigSelectionController = controller;
        }

        public PerformanceConfigSelectionViewModel GetViewModel()
        {
            PerformanceConfigSelectionViewModel viewModel = new PerformanceConfigSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.TitleDataCollectionOptions),
                ConfigPerformanceLabel = Strings.GetString(Strings.StringIndex.CollectConfigandPerformanceLabel),
                ConfigPerformanceDescLabel = Strings.GetString(Strings.StringIndex.CollectConfigandPerformanceDescLabel),
                ConfigOnlyLabel = Strings.GetString(Strings.StringIndex.CollectConfigOnlyLabel),
                ConfigOnlyDescLabel = Strings.GetString(Strings.StringIndex.CollectConfigOnlyDescLabel),

                BackButtonText = Strings.GetString(Strings.StringIndex.ButtonBack),
                CancelButtonText = Strings.GetString(Strings.StringIndex.ButtonCancel),
                NextButtonText = Strings.GetString(Strings.StringIndex.ButtonNext),
            };
            viewModel.BackAction = x => { _performanceConfigSelectionController.GoBack(); };
            // Seeds the shared setting from the view model's initial check state as soon as the
            // step is built, so the setting has a value even if the user never touches the choice.
            // GoNextStep overwrites it with the final one.
            AppRunner.Settings.WithPerformanceCollection = viewModel.WithPerformanceCollectionChecked;
            viewModel.NextButtonAction = new RelayCommand(x => GoNextStep(viewModel));
            viewModel.CancelButtonAction = new RelayCommand(x =>
            {
                AppRunner.ResetCollectorProcess(Utility.Enums.CollectorRunOutputOptions.None, true, true);
            });
            viewModel.CanGoBack = true;
            // Back is enabled only while the back button has text. BackAction, set above, is the
            // handler, and the controller's GoBack is called directly if BackAction is null.
            viewModel.BackButtonAction = new RelayCommand(sender => !string.IsNullOrEmpty(viewModel.BackButtonText), viewModel.BackAction ?? (x => _performanceConfigSelectionController.GoBack()));
            return viewModel;
        }

        public void GoNextStep(PerformanceConfigSelectionViewModel viewModel)
        {
            AppRunner.Settings.WithPerformanceCollection = viewModel.WithPerformanceCollectionChecked;
            // Both state entries are written before GoNext, so they are already in place when the
            // controller moves on.
            _stateManager.Add("WithPerformanceCollectionChecked", viewModel.WithPerformanceCollectionChecked);
            _stateManager?.Add("CollectionType", "configAndPerformance");
            _performanceConfigSelectionController.GoNext();
        }
    }
}
