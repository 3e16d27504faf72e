/*
 * Builds the collection-method modal once, with two radio buttons in one group whose Values are V2
 * for the v4 API and V1 for the legacy API, and records the choice when Next is pressed. Clicking
 * a radio button only updates CurrentlySelected; GoNextStep then writes that value to the shared
 * state manager under "VersionSelected", where NutanixConnectionService reads it, and advances the
 * controller.
 */
namespace SeltaRio.Services.Windows.Collectors.Nutanix
{
    using DotNetPLog;
    using SeltaRio.Controllers.Collectors.Common;
    using SeltaRio.Models.ViewModels.Collectors.Common;
    using SeltaRio.Models.ViewModels.Collectors.Nutanix;
    using SeltaRio.Services.Collectors.State;
    using SeltaRio.Services.Modals.Base;
    using SeltaRio.Utility;
    using SeltaRio.Utility.CustomObjects;
    using SeltaRio.Utility.Enums;
    using SeltaRio.Utility.Helper;

    /// <summary>
    /// Service for managing Nutanix version selection modal
    /// </summary>
    public class NutanixVersionSelectionService : BaseModalService<NutanixVersionSelectionController, NutanixVersionSelectionViewModel>
    {
        /// <summary>
        /// Shared with NutanixConnectionService, which reads this key to choose between the v4 and
        /// legacy paths.
        /// </summary>
        private const string VersionSelectedKey = "VersionSelected";

        private readonly IStateManager _stateManager;

        public NutanixVersionSelectionService(NutanixVersionSelectionController controller, IStateManager stateManager) : base(controller)
        {
            _stateManager = stateManager;
        }

        /// <summary>
        /// Get the view model configured for Nutanix version selection
        /// </summary>
        /// <param name="stateManager">State manager for current selection</param>
        /// <returns>Configured NutanixVersionSelectionViewModel</returns>
        public NutanixVersionSelectionViewModel GetViewModel(IStateManager stateManager)
        {

            // Built once; later calls return the same instance along with its current selection.
            if (this._viewModel != null) { return this._viewModel; }

            this._viewModel = new NutanixVersionSelectionViewModel();
            this._viewModel.HeaderText = "Select Collection Method";
            RadioButtonObject<CollectorVersionOptions> v4Rb = new RadioButtonObject<CollectorVersionOptions>();
            v4Rb.Text = "Nutanix PC API v4.0";
            v4Rb.Note = "For Nutanix Prism Central with REST API v4.0";
            // The v4 option carries V2 and the legacy option below carries V1; readers of the
            // stored value compare against V2 to detect the v4 path.
            v4Rb.Value = CollectorVersionOptions.V2;
            v4Rb.Group = "NutanixVersion";
            v4Rb.SetCommand(_ => NewVersionSelected(v4Rb));
            v4Rb.IsSelected.Value = true;
            v4Rb.Name = "Nutanix V4 RadioButton";
            // Preselected and mirrored into CurrentlySelected, so pressing Next without clicking
            // anything stores V2.
            this._viewModel.CurrentlySelected.Value = v4Rb.Value;
            this._viewModel.V4Collection = v4Rb;

            RadioButtonObject<CollectorVersionOptions> v2Rb = new RadioButtonObject<CollectorVersionOptions>();
            v2Rb.Text = "Legacy V1/V2 API (Prism Element)";
            v2Rb.Note = "For Nutanix Prism Element with legacy REST API (v1/v2). Recommended for older clusters.";
            v2Rb.Value = CollectorVersionOptions.V1;
            v2Rb.Group = "NutanixVersion";
            v2Rb.SetCommand(_ => NewVersionSelected(v2Rb));
            v2Rb.IsSelected.Value = false;
            v2Rb.Name = "Nutanix V2 RadioButton";
            this._viewModel.V2Collection = v2Rb;

            ButtonObject nextButton = new ButtonObject();
            nextButton.Text = Strings.GetString(Strings.StringIndex.LROCollectorNextButtonText);
            nextButton.SetCommand(_ => GoNextStep(this._viewModel));
            this._viewModel.NextButton = nextButton;

            ButtonObject cancelButton = new ButtonObject();
            cancelButton.Text = Strings.GetString(Strings.StringIndex.LROCollectorCancelButtonText);
            cancelButton.SetCommand(_ => AppRunner.ResetCollectorProcess());
            this._viewModel.CancelButton = cancelButton;

            return this._viewModel;
        }

        /// <summary>
        /// Handle "Next Step" selection by saving selected approach to state manager.
        /// </summary>
        /// <param name="viewModel">Viewmodel being updated</param>
        public void GoNextStep(NutanixVersionSelectionViewModel viewModel)
        {
            // Written before GoNext, so the value is already in state when the controller moves
            // on.
            _stateManager.Add(VersionSelectedKey, viewModel.CurrentlySelected.Value);
            _controller.GoNext();
        }

        /// <summary>
        /// Trigger if a new collector version option is clicked. Updates view model.
        /// </summary>
        /// <param name="rb">Collector version selected.</param>
        public void NewVersionSelected(RadioButtonObject<CollectorVersionOptions> rb)
        {
            // The clicked button's Value becomes the pending choice; nothing is stored until
            // GoNextStep.
            this._viewModel.CurrentlySelected.Value = rb.Value;
        }

    }
}
