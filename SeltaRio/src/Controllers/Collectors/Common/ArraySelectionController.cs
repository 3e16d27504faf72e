/*
 * Wizard step that loads the array selection view model each time it becomes active and binds it
 * to its panel. Any exception is logged and shown with a support message chosen by collection
 * type. The collector process is then reset with no output option.
 */
using System;

using DotNetPLog;

using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Collectors.Common;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Collectors.Common
{
    public sealed class ArraySelectionController : LinkedListBaseController<_ArraySelectionControl, ArraySelectionService>
    {
        public ArraySelectionController(IStateManager stateManager) : base(new _ArraySelectionControl())
        {
            _service = new ArraySelectionService(this, stateManager);
        }

        protected override void OnActive()
        {
            try
            {
                _service.LoadViewModel();
                _panel.DataContext = _service.GetViewModel();
            }
            catch (Exception e)
            {
                AppRunner.Trace.Error($"[{nameof(ArraySelectionController)}].[{nameof(OnActive)}] - Error during array selection", e);
                var message = Strings.GetString(Strings.StringIndex.ContactE_MMC_Support_Contact);
                // One collection type swaps in its own post-error message; every other type keeps
                // the generic support contact text.
                if (AppRunner.Settings.CurrentCollectionType == CollectionType.SqlServer)
                    message = Strings.GetString(Strings.StringIndex.SqlServerPostErrorMessage);

                AppRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.ErrorDuringRunning), message);
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None);
            }
        }
    }
}
