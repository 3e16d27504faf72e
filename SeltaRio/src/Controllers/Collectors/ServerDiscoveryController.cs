/*
 * Implements the concrete server-discovery step, pairing ServerDiscoveryControl with
 * ServerDiscoveryService. OnLoad binds the service's view model once, and each activation resets
 * it, then sets the button text and inventory defaults from the output option. Among the base
 * class's abstract hooks, retry, disk reset, inventory completion and config connection do work,
 * while the automation hook is empty.
 */
using System;
using DotNetPLog;
using SeltaRio.Controllers.Modals.ConnectViaConfigControllers;
using SeltaRio.Controls.Pages.Collectors.SyvoVel;
using SeltaRio.Helper;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.Services.Collectors;
using SeltaRio.Services.Windows.Collectors.SyvoVel.ServerDiscovery;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Settings;

namespace SeltaRio.Controllers.Collectors
{
    public class ServerDiscoveryController : BaseServerDiscoveryController<ServerDiscoveryControl, ServerDiscoveryService>
    {
        protected override void OnLoad()
        {
            _panel.DataContext = _service.GetViewModel();
            _loaded = true;
        }

        protected override void OnActive()
        {
            // Activation before OnLoad has bound a data context is ignored.
            if (_panel == null || _panel.DataContext == null)
            {
                return;
            }

            _service.ResetViewModel();
            ServerDiscoveryViewModel dataContext = _panel.DataContext as ServerDiscoveryViewModel;
            // Example: InventoryMode gives the Start_Inventory button text; any other output
            // option gives Start_Capture.
            bool isActive = AppRunner.Settings.OutputOption == CollectorRunOutputOptions.InventoryMode;
            dataContext.IsInventoryMode = isActive;
            dataContext.StartCaptureButtonText = isActive ? Strings.GetString(Strings.StringIndex.Start_Inventory_button_text) : Strings.GetString(Strings.StringIndex.Start_Capture);
            // Runs after the reset so the refreshed guest VM performance lands in the cleared view
            // model.
            _service.UpdateGuestVMsPerformance();
            InitializeInventorySettings(dataContext);
        }

        [Obsolete("Code should be removed as part of feature toggle removal for 08_21_30736_New_OP_Discovery_Screen")]
        private static void InitializeInventorySettings(ServerDiscoveryViewModel dataContext)
        {
            dataContext.PromptIncludeApplication = new NotifyObject<bool>();
            dataContext.IncludeApplication = new NotifyObject<bool> { Value = true };
        }

        public ServerDiscoveryController() : base(new ServerDiscoveryControl())
        {
            // The service gets this controller as its callback and a model built around a disk
            // state manager factory.
            _service = new ServerDiscoveryService(this, new ServerDiscoveryModel(new DiskStateManagerFactory()));
        }

        public override void InitializeServerForAutomateProcess()
        {
        }

        public override void RetryConnection()
        {
            // Only CONFIG connections support retry; for example, an Active Directory connection
            // throws "ACTIVE_DIRECTORY not supported for retry".
            if (_currentConnectionType.Type != ConnectionType.CONFIG)
            {
                throw new Exception(_currentConnectionType.Type + " not supported for retry");
            }

            _currentConnectionType.RetryConnection();
        }

        public override void ResetDisks()
        {
            _service.ResetViewModel();
        }

        public override void InventoryModeDiscoveryComplete()
        {
            // Direct cast, so a data context of any other type throws InvalidCastException.
            ServerDiscoveryViewModel viewModel = (ServerDiscoveryViewModel)_panel.DataContext;
            _service.InventoryModeDiscoveryComplete(viewModel);
        }

        /// <summary>
        /// preConfig may be null; the view model is reset before NextConnection starts the first
        /// config target.
        /// </summary>
        public override void InitializeServerFromConfigConnectionProcess(PreConfigConnection preConfig = null)
        {
            _targetFromConfigConnectionController = new TargetFromConfigConnectionController(preConfig);
            SetConnectionType(_targetFromConfigConnectionController);
            _service.ResetViewModel();
            _targetFromConfigConnectionController.NextConnection();
            ConnectionHelper.Instance.SetCurrentConnection(this);
        }
    }
}
