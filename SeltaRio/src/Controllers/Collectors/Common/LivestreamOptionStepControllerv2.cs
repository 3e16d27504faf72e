/*
 * Run-option step that presets the selected output option on each activation, based on the user's
 * registration and the global settings. It reports itself unable to activate for one mode
 * combination and is marked as a persistent caller at construction.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors.Shared;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.Collectors.Shared;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Services.Collectors.Common;
using SeltaRio.Services.Collectors.State;

namespace SeltaRio.Controllers.Collectors.Common
{
    public class LivestreamOptionStepControllerV2 : CustomLinkedListController
    {
        private LivestreamOptionStepServiceV2 _service;
        public LivestreamOptionStepControllerV2(IStateManager stateManager) : base(new LivestreamOptionStepControl())
        {
            _service = new LivestreamOptionStepServiceV2(this);
            _panel.DataContext = _service.GetViewModel();
            _persistentCaller = true;
        }

        protected override void OnActive()
        {
            var vm = (LivestreamOptionStepViewModel)_panel.DataContext;

            // Unregistered users are forced into inventory mode, and the settings are not
            // consulted.
            if (MetaFileHelper.IsUnregisteredUser)
            {
                vm.RunOption.Value = Utility.Enums.CollectorRunOutputOptions.InventoryMode;
                return;
            }

            // None and UploadKit both map to UploadNow, and any other setting is copied as is; for
            // example, CreatePackage stays CreatePackage.
            if (AppRunner.Settings.OutputOption == Utility.Enums.CollectorRunOutputOptions.None || AppRunner.Settings.OutputOption == Utility.Enums.CollectorRunOutputOptions.UploadKit)
            {
                vm.RunOption.Value = Utility.Enums.CollectorRunOutputOptions.UploadNow;
                return;
            }

            vm.RunOption.Value = AppRunner.Settings.OutputOption;
        }

        public override bool CanBeActive()
        {
            // Only inventory mode combined with pre-configured collector mode blocks this step;
            // every other pair allows it.
            if (AppRunner.Settings.OutputOption == Utility.Enums.CollectorRunOutputOptions.InventoryMode && AppRunner.Settings.CollectorMode == Utility.Classes.CollectorMode.PreConfig)
                return false;

            return true;
        }
    }
}
