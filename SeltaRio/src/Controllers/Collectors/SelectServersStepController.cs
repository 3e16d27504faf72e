/*
 * Drives the step where the user picks discovered servers and disks, binding the panel to a view
 * model supplied by SelectServersStepService. The view model is bound either immediately by the
 * constructor when loadNow is true or later in OnLoad. OnActive refreshes it each time the step is
 * shown, applying inventory or capture mode and any disks the controller already holds. The
 * connection methods start config-driven or automated connection runs and register this controller
 * as the current connection with ConnectionHelper; RetryConnection then works for config runs
 * only.
 */
using DotNetPLog;
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors.SyvoVel;
using SeltaRio.Controllers.Modals.ConnectViaConfigControllers;
using SeltaRio.Controls.Collectors;
using SeltaRio.Enums;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Collectors;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Settings;
using GartaTro.Collector.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;


namespace SeltaRio.Controllers.Collectors
{
    public class SelectServersStepController : BaseServerDiscoveryController<SelectServersStepControl, SelectServersStepService>
    {
        public override SelectServersStepControl Panel => base.Panel;

        protected override void OnLoad()
        {
            _panel.DataContext = _service.GetViewModel();
            _loaded = true;
        }

        protected override void OnActive()
        {
            // Does nothing until a view model has been bound, which happens in OnLoad or in the
            // constructor when loadNow is true.
            if (_panel != null && _panel.DataContext != null)
            {
                _service.ResetViewModel();

                var viewModel = (SelectServersStepViewModel)_panel.DataContext;

                var isInventoryMode =
                    AppRunner.Settings.OutputOption == CollectorRunOutputOptions.InventoryMode;

                viewModel.IsInventoryMode = isInventoryMode;
                viewModel.StartCaptureButtonText = isInventoryMode ? "Save File" : Strings.GetString(Strings.StringIndex.Gen_StartCapture);

                // Disks already held by the controller replace the view model's list only when
                // non-empty; a null or empty Disks leaves the current list untouched. The copy
                // goes into a new ObservableCollection, so later changes to the Disks sequence do
                // not alter the bound list.
                if (Disks != null && Disks.Count() > 0)
                {
                    viewModel.Disks = new ObservableCollection<DiskViewModel>(Disks);
                }

                _service.UpdateGuestVMsPerformance();

                viewModel.PromptIncludeApplication.Value = isInventoryMode;
            }
        }

        public SelectServersStepController(bool loadNow)
            : base(new SelectServersStepControl())
        {
            // The service is created with this controller before any view model is bound, because
            // both the loadNow branch and OnLoad fetch the view model from it.
            _service = new SelectServersStepService(this);

            if (loadNow)
            {
                _panel.DataContext = _service.GetViewModel();
                _loaded = true;
            }
        }
        public void ExcelGenerationError()
        {
            ((SelectServersStepViewModel)_panel.DataContext).IsProcessing = false;
        }

        public ServerViewModel[] GetServers(IEnumerable<DiskViewModel> disks)
        {
            // A null disk set gives null rather than an empty array.
            if (disks == null)
                return null;
            return _service.GetServers(disks);
        }

        public override void ResetDisks()
        {
            Disks = null;
        }

        public override void InventoryModeDiscoveryComplete()
        {
            var viewModel =
                (SelectServersStepViewModel)_panel.DataContext;

            _service.InventoryModeDiscoveryComplete(viewModel);
        }




        public override void InitializeServerFromConfigConnectionProcess(PreConfigConnection preConfig = null)
        {
            _targetFromConfigConnectionController = new TargetFromConfigConnectionController(preConfig);

            SetConnectionType(_targetFromConfigConnectionController);

            // Disks from any earlier run are cleared from the panel before the first config
            // connection starts.
            _service.ResetDisks(_panel);
            _targetFromConfigConnectionController.NextConnection();

            // Registered only after the first connection has been started.
            ConnectionHelper.Instance.SetCurrentConnection(this);
        }

        public override void InitializeServerForAutomateProcess()
        {
            _automateController = new AutomateController();

            SetConnectionType(_automateController);

            _automateController.NextConnection();

            ConnectionHelper.Instance.SetCurrentConnection(this);
        }

        public override void RetryConnection()
        {
            // Only config-driven connections can be retried; automated and other connection types
            // throw.
            if (_currentConnectionType.Type != ConnectionType.CONFIG)
            {
                throw new Exception($"{_currentConnectionType.Type} not supported for retry");
            }

            _currentConnectionType.RetryConnection();
        }
    }
}
