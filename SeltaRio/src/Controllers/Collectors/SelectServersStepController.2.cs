using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DotNetPLog;
using SeltaRio.Controllers.Modals.ConnectViaConfigControllers;
using SeltaRio.Controls.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Collectors;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Settings;

namespace SeltaRio.Controllers.Collectors
{
    /// <summary>
    /// Selection of servers step control logic
    /// </summary>
    public class SelectServersStepController : BaseServerDiscoveryController<SelectServersStepControl, SelectServersStepService>
    {
        /// <summary>
        /// The override only passes the base panel through, so this class exposes its concrete
        /// control type.
        /// </summary>
        public override SelectServersStepControl Panel => base.Panel;

        /// <summary>
        /// On Load handler
        /// </summary>
        protected override void OnLoad()
        {
            // OnLoad is only needed when the constructor was called with loadNow false; otherwise
            // the view model is already in place.
            _panel.DataContext = _service.GetViewModel();
            _loaded = true;
        }

        /// <summary>
        /// When the user is navigated here set some things and reset some things
        /// </summary>
        protected override void OnActive()
        {
            // Does nothing until a view model has been set, either by OnLoad or by the
            // constructor.
            if (_panel != null && _panel.DataContext != null)
            {
                // The view model is reset before mode-dependent values are applied, so those
                // values are not lost to the reset.
                _service.ResetViewModel();

                var viewModel = (SelectServersStepViewModel)_panel.DataContext;
                
                // Inventory mode saves a file instead of capturing performance, so the button text
                // and the application prompt follow this flag.
                var inventoryMode = AppRunner.Settings.OutputOption == CollectorRunOutputOptions.InventoryMode;
                viewModel.IsInventoryMode = inventoryMode;
                viewModel.StartCaptureButtonText = inventoryMode
                        ? "Save File"
                        : Strings.GetString(Strings.StringIndex._CaptureData);

                // If no disks are known, the disk list already held by the view model is left
                // unchanged.
                if (Disks != null && Disks.Count() > 0)
                {
                    // A new collection is created each time, so the view sees the current Disks
                    // and not an earlier list.
                    viewModel.Disks = new ObservableCollection<DiskViewModel>(Disks);
                }

                // This runs after Disks is assigned, so the update sees the disk list that was
                // just set.
                _service.UpdateGuestVMsPerformance();
                // The application prompt is shown only in inventory mode.
                viewModel.PromptIncludeApplication.Value = inventoryMode;
            }
        }

        /// <summary>
        /// When loadNow is true the view model is bound at once instead of waiting for OnLoad.
        /// </summary>
        public SelectServersStepController(bool loadNow) : base(new SelectServersStepControl())
        {
            _service = new SelectServersStepService(this);

            if (loadNow)
            {
                _panel.DataContext = _service.GetViewModel();
                _loaded = true;
            }
        }

        /// <summary>
        /// Unlock the start button because there was a problem generating excel
        /// </summary>
        public void ExcelGenerationError()
        {
            ((SelectServersStepViewModel)_panel.DataContext).IsProcessing = false;
        }

        /// <summary>
        /// Return servers based of the disks we save. Get disks from where ever (file or discovery)
        /// </summary>
        /// <param name="disks"></param>
        /// <returns></returns>
        public ServerViewModel[] GetServers(IEnumerable<DiskViewModel> disks)
        {
            // A null disk list gives a null array rather than an empty one, so callers must check
            // for null.
            return disks == null ? (ServerViewModel[])null : _service.GetServers(disks);
        }

        public override void ResetDisks()
        {
            // Setting Disks to null stops OnActive from replacing the view model's disk list on
            // the next activation.
            Disks = null;
        }

        public override void InventoryModeDiscoveryComplete()
        {
            // This assumes the panel's DataContext is already a SelectServersStepViewModel; the
            // cast throws otherwise.
            var viewModel = (SelectServersStepViewModel)_panel.DataContext;
            _service.InventoryModeDiscoveryComplete(viewModel);
        }
        

        #region Connect via config file

        /// <summary>
        /// Configure the new connection based on a custom pre-config file
        /// </summary>
        /// <param name="preConfig"></param>
        public override void InitializeServerFromConfigConnectionProcess(PreConfigConnection preConfig = null)
        {
            // A null preConfig is passed through to the controller unchanged.
            _targetFromConfigConnectionController = new TargetFromConfigConnectionController(preConfig);

            // The connection type has to be set before NextConnection so that later
            // RetryConnection calls reach this controller.
            SetConnectionType(_targetFromConfigConnectionController);

            // Disks from an earlier connection are cleared before the first config-driven
            // connection begins.
            _service.ResetDisks(_panel);
            // The first configured target is started before this step is registered as the current
            // connection.
            _targetFromConfigConnectionController.NextConnection();

            ConnectionHelper.Instance.SetCurrentConnection(this, false);
        }
        #endregion Connect via config file

        #region Automate

        /// <summary>
        /// Automation
        /// </summary>
        public override void InitializeServerForAutomateProcess()
        {
            // Unlike the config path, disks already found are not reset before the automated
            // connections begin.
            _automateController = new AutomateController();
            SetConnectionType(_automateController);

            _automateController.NextConnection();
            ConnectionHelper.Instance.SetCurrentConnection(this, false);
        }

        #endregion Automate

        #region Misc

        /// <summary>
        /// Some connection types support a quick test retry from some modals.
        /// </summary>
        public override void RetryConnection()
        {
            // Only config-file connections support retry; every other type throws, so modals must
            // only offer retry for that path.
            if (_currentConnectionType.Type != ConnectionType.CONFIG)
            {
                throw new Exception(_currentConnectionType.Type + " not supported for retry");
            }
            _currentConnectionType.RetryConnection();
        }

        #endregion Misc
    }
}
