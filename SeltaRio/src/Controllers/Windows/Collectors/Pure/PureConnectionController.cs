/*
 * Runs the Pure connection step. The constructor wires a PureConnectionService to this controller
 * and shared state, binds its view model, loads the duration options and renders paragraphs two
 * and three as hyperlink text. On each activation, paragraph three is rebuilt for the version
 * stored under "VersionSelected". The extra header button on the base layout is then shown only
 * for versions other than V1 and V3, and only when a second toggle is on. SetStepActive pushes the
 * version into the view model before the base activates the step, and Dispose releases the
 * service.
 */
using System;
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

namespace SeltaRio.Controllers.Windows.Collectors.Pure
{
    public class PureConnectionController : CustomLinkedListController, IDisposable
    {
        private readonly PureConnectionService _service;
        private readonly PureClusterSelectionViewModel _viewModel;
        private readonly IStateManager _stateManager;

        public PureConnectionController(IStateManager stateManager, ITrace tracer, ISslVerificationService sslVerificationService) : base(new _PureClusterSelectionControl())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));
            Enforce.NotNull(sslVerificationService, nameof(sslVerificationService));

            _stateManager = stateManager;
            _service = new PureConnectionService(this, stateManager, sslVerificationService, tracer);

            _viewModel = _service.GetViewModel();
            _panel.DataContext = _viewModel;

            // Duration options are set once here, on the view model that was just bound, not on
            // each activation.
            _service.SetDurationOptions(_viewModel);

            var pureControl = (_PureClusterSelectionControl)_panel;
            _panel.AddHyperlinkText(ref pureControl.txbParagraphTwo, _viewModel.ParagraphTwo.Value);
            // This first rendering uses the view model's initial ParagraphThree; OnActive replaces
            // it once a version is known.
            _panel.AddHyperlinkText(ref pureControl.txbParagraphThree, _viewModel.ParagraphThree);
        }

        protected override void OnActive()
        {
            var versionSelected = _stateManager.Get<CollectorVersionOptions>("VersionSelected");

            // The text depends on the version chosen in the earlier step, so it is recomputed here
            // rather than only in the constructor.
            _viewModel.ParagraphThree = PureConnectionService.GetParagraphTreeText(versionSelected);
            
            var pureControl = (_PureClusterSelectionControl)_panel;
            _panel.AddHyperlinkText(ref pureControl.txbParagraphThree, _viewModel.ParagraphThree);

            // When the PURE_V2 toggle is off, the stored version is ignored and V1 is used. For
            // example, a stored V2 with the toggle off is treated as V1, and the method returns
            // early.
            var selectedVersion = AppRunner.IsFeatureToggleEnabled("06_22_37371_PURE_V2")
                ? versionSelected
                : CollectorVersionOptions.V1;

            if (selectedVersion == CollectorVersionOptions.V1 || selectedVersion == CollectorVersionOptions.V3)
            {
                return;
            }

            // Reached only for versions other than V1 and V3. The button lives on the layout that
            // PureController stores under "BaseLayout".
            if (AppRunner.IsFeatureToggleEnabled("04_2023_44558_Pure_NewKey"))
            {
                _stateManager.Get<BaseCollectorLayout>("BaseLayout").UserFlowHeaderExtraButton.Visibility = System.Windows.Visibility.Visible;
            }
        }

        public override void SetStepActive(bool ignoreTelemetry = false)
        {
            // The version must reach the view model before the base makes the step active, so that
            // the panel first appears with version-specific content.
            _service.ApplyVersionToViewModel();
            base.SetStepActive(ignoreTelemetry);
        }

        public void Dispose()
        {
            _service?.Dispose();
        }
    }
}
