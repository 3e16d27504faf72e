/*
 * Builds the view model for choosing the Pure collection method, once per service, and records the
 * user's choice. Three radio buttons share the "PureVersion" group. Each has a command that writes
 * its value into CurrentlySelected. V2 starts selected, and CurrentlySelected is seeded to match.
 * Next stores the current value under "VersionSelected" in the state manager and advances the
 * wizard, while Cancel resets the collector run.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors.Storage.Pure;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using DotNetPLog;

namespace SeltaRio.Services.Collectors.Shared
{
    public class PureVersionSelectionService : BaseModalService<PureVersionSelectionController, PureVersionSelectionViewModel>
    {
        private readonly IStateManager _stateManager;

        public PureVersionSelectionService(PureVersionSelectionController controller, IStateManager stateManager)
            : base(controller)
        {
            _stateManager = stateManager;
        }

        public PureVersionSelectionViewModel GetViewModel(IStateManager stateManager)
        {
            // The first view model built is cached and returned on later calls, so the selection
            // lasts as long as the service instance.
            if (_viewModel != null)
                return _viewModel;

            _viewModel = new PureVersionSelectionViewModel();
            _viewModel.HeaderText = "Select Collection Method";
            RadioButtonObject<CollectorVersionOptions> v1Rb = new RadioButtonObject<CollectorVersionOptions>
            {
                Text = "FlashArray (REST API 1.*) for Purity firmware 5.2.6 or older",
                Note = "This version of Collector uses legacy username/password based authentication.",
                Value = CollectorVersionOptions.V1, Group = "PureVersion"
            };
            v1Rb.SetCommand(x => NewVersionSelected(v1Rb));
            v1Rb.IsSelected.Value = false;
            v1Rb.Name = "Pure V1 RadioButton";
            _viewModel.V1Collection = v1Rb;


            RadioButtonObject<CollectorVersionOptions> v2Rb = new RadioButtonObject<CollectorVersionOptions>
            {
                Text = "FlashArray (REST API 2.*) for Purity firmware 5.3 or greater",
                Note = "This version of Collector uses RSA SSL key based authentication available in Pure REST API v2.x.",
                Value = CollectorVersionOptions.V2,
                Group = "PureVersion"
            };
            v2Rb.SetCommand(x => NewVersionSelected(v2Rb));
            // V2 is the default, and CurrentlySelected is set to V2 so that Next yields a value
            // even if no button is clicked.
            v2Rb.IsSelected.Value = true;
            v2Rb.Name = "Pure V2 RadioButton";
            _viewModel.CurrentlySelected.Value = v2Rb.Value;
            _viewModel.V2Collection = v2Rb;

            RadioButtonObject<CollectorVersionOptions> v3Rb = new RadioButtonObject<CollectorVersionOptions>
            {
                Text = "Pure1 (REST API 2.*)",
                Note = "This version of Collector uses RSA SSL key based authentication available in Pure REST API v2.x.",
                Value = CollectorVersionOptions.V3,
                Group = "PureVersion"
            };
            v3Rb.SetCommand(x => NewVersionSelected(v3Rb));
            v3Rb.IsSelected.Value = false;
            v3Rb.Name = "Pure V3 RadioButton";
            _viewModel.V3Collection = v3Rb;
            _viewModel.UnregisteredRestriction = MetaFileHelper.IsUnregisteredUser;
            // The Pure1 (V3) option is shown only when the named feature toggle is enabled. This
            // flag and UnregisteredRestriction are read once, when the cached model is built.
            _viewModel.IsPure1OptionVisible = AppRunner.IsFeatureToggleEnabled("07_2022_37808_PURE1_AUTH");
            /// Buttons
            ButtonObject nextButton = new ButtonObject();
            nextButton.Text = Strings.GetString(Strings.StringIndex.NextButtonText);
            nextButton.SetCommand(x => GoNextStep(_viewModel));
            _viewModel.NextButton = nextButton;

            ButtonObject cancelButton = new ButtonObject();
            cancelButton.Text = Strings.GetString(Strings.StringIndex.CancelButtonText);
            cancelButton.SetCommand(x => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None));
            _viewModel.CancelButton = cancelButton;

            return _viewModel;
        }

        public void GoNextStep(PureVersionSelectionViewModel viewModel)
        {
            // Stores the enum value, not the radio button, for later steps to read.
            _stateManager.Add("VersionSelected", viewModel.CurrentlySelected.Value);
            _controller.GoNext();
        }

        public void NewVersionSelected(RadioButtonObject<CollectorVersionOptions> rb)
        {
            // Only CurrentlySelected is written here; this method does not touch the buttons'
            // IsSelected values.
            _viewModel.CurrentlySelected.Value = rb.Value;
        }
    }
}
