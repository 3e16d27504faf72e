/*
 * Runs the Pure storage connection step. The constructor gets a PureClusterSelectionViewModel from
 * PureConnectionService, binds it, fills its duration options and writes paragraphs two and three
 * as hyperlink text. On each activation the service first applies the chosen collector version to
 * the view model. OnActive then uses that version and two feature toggles to decide whether to
 * show the extra header button on the base layout that PureController stored in the state manager.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Controls.Windows.Collectors.Storage.Pure;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Pure;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;

namespace SeltaRio.Controllers.Windows.Collectors.Pure
{
    /// <summary>
    ///  Business logic for the pure storage connection option
    /// </summary>
    public class PureConnectionController : CustomLinkedListController
    {
        private readonly PureConnectionService _service;
        /// <summary>
        /// Kept so the constructor can read the paragraph texts after binding.
        /// </summary>
        private readonly PureClusterSelectionViewModel _viewModel;
        /// <summary>
        /// Read in OnActive for the "VersionSelected" and "BaseLayout" entries.
        /// </summary>
        private readonly IStateManager _stateManager;

        /// <summary>
        ///  Basic constructor. Traces are not used as we have IState manager 
        /// </summary>
        /// <param name="stateManager"></param>
        /// <param name="tracer"></param>
        public PureConnectionController(IStateManager stateManager, ITrace tracer) : base(new _PureClusterSelectionControl())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));
            _stateManager = stateManager;

            _service = new PureConnectionService(this, stateManager);
            _viewModel = _service.GetViewModel();
            _panel.DataContext = _viewModel;

            _service.SetDurationOptions(_viewModel);

            _PureClusterSelectionControl panel = (_PureClusterSelectionControl)_panel;
            _panel.AddHyperlinkText(ref panel.txbParagraphTwo, _viewModel.ParagraphTwo.Value);
            _panel.AddHyperlinkText(ref panel.txbParagraphThree, _viewModel.ParagraphThree);
        }

        protected override void OnActive()
        {
            // With the version toggle off there is no version selection step, so V1 is assumed
            // instead of reading state.
            var versionSelected = AppRunner.IsFeatureToggleEnabled("06_22_37371_PURE_V2")
                ? _stateManager.Get<CollectorVersionOptions>("VersionSelected")
                : CollectorVersionOptions.V1;

            // V1 and V3 leave the header button untouched; any other version goes on to the second
            // toggle.
            if (versionSelected == CollectorVersionOptions.V1 || versionSelected == CollectorVersionOptions.V3) return;

            if (AppRunner.IsFeatureToggleEnabled("04_2023_44558_Pure_NewKey"))
            {
                // Needs the "BaseLayout" entry that PureController.Construct adds. This method
                // only ever sets the button visible.
                _stateManager.Get<BaseCollectorLayout>("BaseLayout").UserFlowHeaderExtraButton.Visibility = System.Windows.Visibility.Visible;
            }
        }

        public override void SetStepActive(bool ignoreTelemetry = false)
        {
            // The version is applied ahead of the base activation, so the view model matches the
            // selected version when the step becomes active.
            _service.ApplyVersionToViewModel();
            base.SetStepActive(ignoreTelemetry);
        }
    }
}
