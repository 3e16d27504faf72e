/*
 * Run-option step built on the generic base with its own service. On each activation it presets
 * the run option from the user's registration and the global output setting. It refuses to
 * activate for inventory mode in pre-configured collector mode, and is marked as a persistent
 * caller at construction.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors.Shared;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.Collectors.Shared;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Services.Collectors.Shared;

namespace SeltaRio.Controllers.Collectors
{
    public class LivestreamOptionStepController : LinkedListBaseController<LivestreamOptionStepControl, LivestreamOptionStepService> 
    {
		public LivestreamOptionStepController() : base(new LivestreamOptionStepControl())
        {
            _service = new LivestreamOptionStepService(this);
            _panel.DataContext = _service.GetViewModel();
            _persistentCaller = true;
        }

        protected override void OnActive()
        {
            var vm = (LivestreamOptionStepViewModel)_panel.DataContext;

            if (MetaFileHelper.IsUnregisteredUser)
            {
                vm.RunOption.Value = Utility.Enums.CollectorRunOutputOptions.InventoryMode;
                return;
            }

            // None and UploadKit become UploadNow and every other option is kept; unregistered
            // users never reach this check.
            if (AppRunner.Settings.OutputOption == Utility.Enums.CollectorRunOutputOptions.None || AppRunner.Settings.OutputOption == Utility.Enums.CollectorRunOutputOptions.UploadKit)
            {
                vm.RunOption.Value = Utility.Enums.CollectorRunOutputOptions.UploadNow;
                return;
            }

            vm.RunOption.Value = AppRunner.Settings.OutputOption;
        }

        public override bool CanBeActive()
        {
            // Only this one pair of settings blocks the step.
            if (AppRunner.Settings.OutputOption == Utility.Enums.CollectorRunOutputOptions.InventoryMode && AppRunner.Settings.CollectorMode == Utility.Classes.CollectorMode.PreConfig)
                return false;

            return true;
        }
    }
}
