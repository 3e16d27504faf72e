/*
 * Builds the step where the user picks configuration with performance or configuration only, and
 * records that choice when Next is pressed. GetViewModel sets the header, labels and button texts,
 * and copies the model's initial performance flag into the app settings. It also wires Back, Next
 * and Cancel. GoNextStep then writes the checked value to the settings and to the shared
 * StateManager before asking the controller to move forward.
 */
using DotNetPLog;

using SeltaRio.Controllers.Base;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;

using static DotNetPLog.Strings;

namespace SeltaRio.Services.Collectors.Shared
{
    public class PerformanceConfigSelectionService : BaseModalService
    {
        #region Fields

        private readonly LinkedListBaseController _performanceConfigSelectionController;
        private readonly StateManager _stateManager;

        #endregion
        #region Constructor

        /// <summary>
        /// Constructor for PerformanceConfigSelectionService. Initializes local fields, and GUI logic with provided values
        /// </summary>
        /// <param name="controller">Instance of performance config step controller, provides logic for navigation</param>
        public PerformanceConfigSelectionService(LinkedListBaseController controller, StateManager stateManager)
        {
            _stateManager = stateManager;
            _performanceConfigSelectionController = controller;
        }

        #endregion
        #region Methods

        #region Public

        /// <summary>
        /// Gets a view model for the performance config selection step
        /// </summary>
        /// <returns> A view model </returns>
        public PerformanceConfigSelectionViewModel GetViewModel()
        {
            PerformanceConfigSelectionViewModel viewModel = new PerformanceConfigSelectionViewModel()
            {
                HeaderText = AppRunner.IsPmax4ToggleEnabled() ? Strings.GetString(StringIndex.MENU_CAPTURE_HEADER_ALTNAME_FOR_AE) : Strings.GetString(StringIndex.MENU_CAPTURE_HEADER),
                ConfigPerformanceLabel = Strings.GetString(StringIndex.OP_COLLECTOR_MENU_CONFIG_AND_PERFORMANCE_LABEL),
                ConfigPerformanceDescLabel = Strings.GetString(StringIndex.OP_COLLECTOR_MENU_CONFIG_AND_PERFORMANCE_DESCRIPTION),
                ConfigOnlyLabel = Strings.GetString(StringIndex.OP_COLLECTOR_MENU_CONFIG_ONLY_LABEL),
                ConfigOnlyDescLabel = Strings.GetString(StringIndex.OP_COLLECTOR_MENU_CONFIG_ONLY_DESCRIPTION),
                BackButtonText = Strings.GetString(StringIndex.BACK_BUTTON),
                CancelButtonText = Strings.GetString(StringIndex.CANCEL_BUTTON),
                NextButtonText = Strings.GetString(StringIndex.NEXT_BUTTON),
            };

            viewModel.BackAction = (x) => { _performanceConfigSelectionController.GoBack(); };

            // Settings take the model's initial checkbox value as soon as the screen is built, and
            // GoNextStep overwrites it with the user's final choice.
            AppRunner.Settings.WithPerformanceCollection = viewModel.WithPerformanceCollectionChecked;

            viewModel.NextButtonAction = new RelayCommand((x) => GoNextStep(viewModel));

            viewModel.CancelButtonAction = new RelayCommand((x) => AppRunner.ResetCollectorProcess());

            viewModel.CanGoBack = true;

            // Back can run only while BackButtonText is non-empty, which the initializer above
            // ensures. BackAction is assigned a few lines earlier, so the command runs that
            // delegate and the fallback lambda is not reached here.
            viewModel.BackButtonAction = new RelayCommand((x) => !string.IsNullOrEmpty(viewModel.BackButtonText), viewModel.BackAction is not null ? viewModel.BackAction : (x) => _performanceConfigSelectionController.GoBack());

            return viewModel;
        }

        /// <summary>
        /// Logic for "next" button in performance config step
        /// </summary>
        public void GoNextStep(PerformanceConfigSelectionViewModel viewModel)
        {
            AppRunner.Settings.WithPerformanceCollection = viewModel.WithPerformanceCollectionChecked;
            // The checkbox value is kept in the StateManager under this key, so later steps can
            // read it without going through the settings.
            _stateManager.Add<bool>("WithPerformanceCollectionChecked", viewModel.WithPerformanceCollectionChecked);
            if (_stateManager is not null)
            {
                // The same "configAndPerformance" value is stored whether or not performance
                // collection is checked; the actual choice lives under the separate key above.
                _stateManager.Add<string>("CollectionType", "configAndPerformance");
            }
            // Navigation comes last, so the settings and state entries are already written when
            // the next step loads.
            _performanceConfigSelectionController.GoNext();
        }

        #endregion

        #endregion
    }
}
