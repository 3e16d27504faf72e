/*
 * Drives the introduction window, which can show up to three steps in order: EULA, identity
 * confirmation and software update. The constructor snapshots acceptance, identity, update and
 * telemetry flags, creates only the steps those flags call for, and links them. It also picks at
 * most one step to start active, and that step's name is entered as a telemetry stage when the
 * window opens. The activation conditions of the three chain methods exclude each other, so only
 * one of them can set the stage.
 */
namespace SeltaRio.Controllers.Windows
{
using SeltaRio.Controllers.Base;
    using SeltaRio.Controllers.DiscoveryPhaseControllers;
    using SeltaRio.Controllers.Windows.Base;
using SeltaRio.Controls.Windows;
using SeltaRio.Helper;
using SeltaRio.Manager;
using SeltaRio.Models.ViewModels.Windows;
using SeltaRio.Services.Windows;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;

    /// <summary>
    /// Controller for the introduction window
    /// </summary>
    public class IntroductionController : WindowControllerBase<LayoutWindow, IntroductionService>
    {
        private EulaStepController _eulaStepController;
        private ConfirmIdentityStepController _confirmIdentityStepController;
        private SoftwareUpdateStepController _softwareUpdateStepController;
        /// <summary>
        /// These flags are read once in the constructor; later changes in AppRunner or
        /// MetaFileHelper do not alter which steps this window builds.
        /// </summary>
        private bool _metaFileDetected;
        private bool _eulaAccepted;
        private bool _eulaPEAccepted;
        private bool _identityConfirm;
        private bool _telemetryAccepted;
        private SoftwareUpdateManager.SoftwareUpdateStatus _softwareUpdate;
        /// <summary>
        /// Set by at most one chain method and entered as the telemetry stage in OpenWindow; it
        /// keeps its initial value when no step is made active.
        /// </summary>
        private string _initialTelemetryStage = "";

        /// <summary>
        /// Constructor for the introduction controller
        /// </summary>
        public IntroductionController() : base(new LayoutWindow())
        {
            _metaFileDetected = MetaFileHelper.MetaFileDetected;
            _eulaAccepted = AppRunner.EulaAccepted;
            _eulaPEAccepted = AppRunner.EulaPEAccepted;
            _identityConfirm = AppRunner.IdentityConfirm;
            _softwareUpdate = AppRunner.SoftwareUpdate;
            _telemetryAccepted = AppRunner.TelemetryAccepted;

            // Steps must be created before they are linked, and both happen before the service and
            // view model are built.
            InitializeStepControllers();
            StepChainOfResponsibility();

            _service = new IntroductionService(this);
            _window.DataContext = _service.GetViewModel();
        }

        public override void OpenWindow()
        {
            base.OpenWindow();
            // The stage is entered only after the base call has pushed the window on the stack and
            // shown it.
            AppRunner.Telemetry.EnterContextStage(_initialTelemetryStage);
        }

        private void InitializeStepControllers()
        {
            // The EULA step is created if either the standard or the PE EULA is still unaccepted,
            // but it is made active only for the EULA that applies to the user.
            if (!_eulaAccepted || !_eulaPEAccepted)
            {
                _eulaStepController = new EulaStepController();
                AddPanel(_eulaStepController.Panel);
            }

            bool isRegisterUser = MetaFileHelper.IsUnregisteredUser;
            // isRegisterUser holds IsUnregisteredUser, so the identity step exists only for
            // registered users with a meta file who have not confirmed identity.
            if (_metaFileDetected && !_identityConfirm && !isRegisterUser)
            {
                _confirmIdentityStepController = new ConfirmIdentityStepController();
                AddPanel(_confirmIdentityStepController.Panel);
            }

            // Any detected meta file adds the update step, even when it will not be made active.
            if (_metaFileDetected)
            {
                _softwareUpdateStepController = new SoftwareUpdateStepController();
                AddPanel(_softwareUpdateStepController.Panel);
            }
        }

        private void StepChainOfResponsibility()
        {
            EulaChainOfResponsibility();
            IdentityConfirmationChainOfResponsibility();
            SoftwareUpdateChainOfResponsibility();
        }

        private void EulaChainOfResponsibility()
        {
            if (_eulaStepController == null)
                return;

            bool isUnregisteredUser = MetaFileHelper.IsUnregisteredUser;
            // Example: a meta file and update status NotSpecified make skipEula true, so a
            // registered user who has already confirmed identity goes from the EULA step straight
            // to the update step.
            bool skipEula = _metaFileDetected && (_softwareUpdate == SoftwareUpdateManager.SoftwareUpdateStatus.NotSpecified || (!_telemetryAccepted && AppRunner.IsFeatureToggleEnabled("04_22_36199_COLLECTOR_TELEMETRY_AI")));

            bool eulaShown = (!_eulaAccepted && !isUnregisteredUser) || (!_eulaPEAccepted && isUnregisteredUser);

            // This test matches the one that creates the identity step, so the link target is
            // never null here.
            if (!_identityConfirm && _metaFileDetected && !isUnregisteredUser)
            {
                _eulaStepController.SetChainLinks(_confirmIdentityStepController);
            }
            else if (skipEula)
            {
                // skipEula requires a meta file, which also guarantees the update step was
                // created.
                _eulaStepController.SetChainLinks(_softwareUpdateStepController);
            }
            else{
                _eulaStepController.SetChainLinks();
            }

            if (eulaShown)
            {
                _eulaStepController.SetStepActive(true);
                _initialTelemetryStage = "EulaStep";
            }
        }

        private void IdentityConfirmationChainOfResponsibility()
        {
            bool isUnregisteredUser = MetaFileHelper.IsUnregisteredUser;
            bool skipIdentity = _identityConfirm || !_metaFileDetected || isUnregisteredUser;

            // skipIdentity is the exact opposite of the creation test in
            // InitializeStepControllers, so this returns in every case where the identity step
            // does not exist.
            if (skipIdentity)
                return;

            _confirmIdentityStepController.SetChainLinks(_softwareUpdateStepController);

            // For a registered user, the EULA step is shown only when _eulaAccepted is false, so
            // this makes identity the first step exactly when the EULA step is not.
            if (_eulaAccepted)
            {
                _confirmIdentityStepController.SetStepActive(true);
                _initialTelemetryStage = "ConfirmIdentity";
            }
        }

        private void SoftwareUpdateChainOfResponsibility()
        {
            bool isUnregisteredUser = MetaFileHelper.IsUnregisteredUser;
            bool eulaShown = (!_eulaAccepted && !isUnregisteredUser) || (!_eulaPEAccepted && isUnregisteredUser);

            bool skipSoftwareUpdate = (_softwareUpdate == SoftwareUpdateManager.SoftwareUpdateStatus.NotSpecified || (!_telemetryAccepted && AppRunner.IsFeatureToggleEnabled("04_22_36199_COLLECTOR_TELEMETRY_AI")));

            // The update step is the last link, so it gets no successor.
            if (_metaFileDetected)
            {
                _softwareUpdateStepController.SetChainLinks();
            }

            // Made active first only when neither the EULA nor identity step comes before it. With
            // no meta file, skipSoftwareUpdate can still be true, so this branch also requires
            // the update step controller to exist.
            if (_softwareUpdateStepController != null && !eulaShown && ((_identityConfirm && !isUnregisteredUser) || isUnregisteredUser) && skipSoftwareUpdate)
            {
                _softwareUpdateStepController.SetStepActive(true);
                _initialTelemetryStage = "SoftwareUpdateStep";
            }
        }

        /// <summary>
        /// Panels are appended to the window's step container in creation order; a null panel or a
        /// missing container is skipped.
        /// </summary>
        private void AddPanel(Controls.Base.WizardPanelControl stepPanel)
        {
            if (stepPanel == null || _window.grdStepContainer == null)
                return;

            _window.grdStepContainer.Children.Add(stepPanel);
        }
    }
}
