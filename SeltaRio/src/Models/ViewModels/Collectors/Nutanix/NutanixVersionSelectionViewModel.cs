/*
 * Has the same version-picker shape as the Pure step, cut down to V4 and V2 radio entries, next
 * and cancel buttons, and the current choice.
 */
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Models.ViewModels.Collectors.Nutanix
{
    public class NutanixVersionSelectionViewModel
    {
        public NutanixVersionSelectionViewModel()
        {
            // CurrentlySelected is the only member created here; the others stay null until the
            // building code assigns them.
            CurrentlySelected = new NotifyObject<CollectorVersionOptions>();
        }
        public string HeaderText { get; set; }
        public RadioButtonObject<CollectorVersionOptions> V4Collection { get; set; }
        public RadioButtonObject<CollectorVersionOptions> V2Collection { get; set; }
        public ButtonObject NextButton { get; set; }
        public ButtonObject CancelButton { get; set; }
        public NotifyObject<CollectorVersionOptions> CurrentlySelected { get; set; }
    }
}
