/*
 * Shows a warning step whose view model comes from GenericWarningService for a given collection
 * type, and reports that the step can always be active.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Helper;
using SeltaRio.Services.Collectors;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class GenericWarningController : CustomLinkedListController
    {
        public GenericWarningController(CollectionType type) : base(new Controls.Windows.Collectors._WarningControl())
        {
            GenericWarningService warningService = new GenericWarningService(this);
            _panel.DataContext = warningService.GetViewModel(type);
        }

        public override bool CanBeActive()
        {
            // No condition is checked, so this step never declines activation.
            return true;
        }
    }
}
