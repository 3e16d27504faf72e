/*
 * Concrete server-discovery page that builds its ServerDiscoveryService in the constructor from a
 * ServerDiscoveryModel using a DiskStateManagerFactory. On load it binds the service's view model.
 * Each time the page becomes active it resets that model, sets inventory-mode display, refreshes
 * guest VM performance and resets the inventory prompts. Retry is limited to the
 * saved-configuration route, which resets disks before asking its controller for the next
 * connection.
 */
using DotNetPLog;
using SeltaRio.Controls.Pages.Collectors.SyvoVel;
using SeltaRio.Controllers.Modals.ConnectViaConfigControllers;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.Services.Collectors;
using SeltaRio.Services.Windows.Collectors.SyvoVel;
using SeltaRio.Services.Windows.Collectors.SyvoVel.ServerDiscovery;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Settings;
using System;


namespace SeltaRio.Controllers.Collectors.SyvoVel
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
            // Before OnLoad has bound a view model nothing is reset, so activation before load is
            // ignored.
            if (_panel != null && _panel.DataContext != null)
            {
                _service.ResetViewModel();

                var dataContext = _panel.DataContext as ServerDiscoveryViewModel;
                var isInventoryMode = AppRunner.Settings.OutputOption == CollectorRunOutputOptions.InventoryMode;
                dataContext.IsInventoryMode = isInventoryMode;
                // An InventoryMode run shows the ReviewAndPopulate text; any other output option
                // shows StartCapture.
                dataContext.StartCaptureButtonText = isInventoryMode ? DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.ReviewAndPopulate) : DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.StartCapture);

                _service.UpdateGuestVMsPerformance();
                InitializeInventorySettings(dataContext);
            }
        }

        [Obsolete("Code should be removed as part of feature toggle removal for 08_21_30736_New_OP_Discovery_Screen")]
        private static void InitializeInventorySettings(ServerDiscoveryViewModel dataContext)
        {
            // Both prompts get new objects on each activation, with IncludeApplication starting as
            // true.
            dataContext.PromptIncludeApplication = new NotifyObject<bool>();
            dataContext.IncludeApplication = new NotifyObject<bool> { Value = true };
        }

        public ServerDiscoveryController() : base(new ServerDiscoveryControl())
        {
            _service = new ServerDiscoveryService(this, new ServerDiscoveryModel(new DiskStateManagerFactory()));
        }

        /// <summary>
        /// Does nothing for this page.
        /// </summary>
        public override void InitializeServerForAutomateProcess()
        {
        }

        public override void RetryConnection()
        {
            // Only the saved-configuration route can retry here; any other type throws an
            // exception whose message names that type.
            if (_currentConnectionType.Type != ConnectionType.CONFIG)
            {
                throw new Exception($"{_currentConnectionType.Type} not supported for retry");
            }
            _currentConnectionType.RetryConnection();
        }

        public override void ResetDisks()
        {
            _service.ResetViewModel();
        }

        public override void InventoryModeDiscoveryComplete()
        {
            ServerDiscoveryViewModel viewModel = (ServerDiscoveryViewModel)_panel.DataContext;
            _service.InventoryModeDiscoveryComplete(viewModel);
        }
        public override void InitializeServerFromConfigConnectionProcess(PreConfigConnection preConfig = null)
        {
            // The config controller is made current and the view model reset before
            // NextConnection, so disks it reports land in a cleared model.
            _targetFromConfigConnectionController = new TargetFromConfigConnectionController(preConfig);
            SetConnectionType(_targetFromConfigConnectionController);

            _service.ResetViewModel();
            
            _targetFromConfigConnectionController.NextConnection();

            ConnectionHelper.Instance.SetCurrentConnection(this, false);
        }
    }
}
