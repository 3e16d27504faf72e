/*
 * Carries the choices for picking a Pure collector version: three radio-button entries for V1, V2
 * and V3, next and cancel buttons, a flag for the Pure1 option's visibility, and the unregistered
 * restriction flag.
 */
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Models.ViewModels.Collectors.Storage.Pure
{
    public class PureVersionSelectionViewModel
    {
        public PureVersionSelectionViewModel()
        {
            // Only CurrentlySelected is created up front; the radio entries and buttons stay null
            // until the building code assigns them.
            CurrentlySelected = new NotifyObject<CollectorVersionOptions>();
        }


        public string HeaderText { get; set; }
        public RadioButtonObject<CollectorVersionOptions> V1Collection { get; set; }
        public RadioButtonObject<CollectorVersionOptions> V2Collection { get; set; }
        public RadioButtonObject<CollectorVersionOptions> V3Collection { get; set; }
        public ButtonObject NextButton { get; set; }
        public ButtonObject CancelButton { get; set; }
        /// <summary>
        /// Controls the behavior of the screen when the unregistered restriction is applied.
        /// </summary>
        public bool UnregisteredRestriction { get; set; }
        public bool IsPure1OptionVisible { get; set; }
        public NotifyObject<CollectorVersionOptions> CurrentlySelected { get; set; }
    }
}
