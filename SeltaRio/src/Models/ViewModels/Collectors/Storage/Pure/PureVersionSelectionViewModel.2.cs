/*
 * Holds state for a version-choice step: three radio options over one enum type, next and cancel
 * buttons, two display flags, and the value currently chosen.
 */
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Models.ViewModels.Collectors.Storage.Pure
{
    public class PureVersionSelectionViewModel
    {
        /// <summary>
        /// Only CurrentlySelected is created here; the radio options and buttons stay null until
        /// the caller builds them.
        /// </summary>
        public PureVersionSelectionViewModel()
        {
            CurrentlySelected = new NotifyObject<CollectorVersionOptions>();
        }

        public string HeaderText { get; set; }

        public RadioButtonObject<CollectorVersionOptions> V1Collection { get; set; }
        public RadioButtonObject<CollectorVersionOptions> V2Collection { get; set; }
        public RadioButtonObject<CollectorVersionOptions> V3Collection { get; set; }

        public ButtonObject NextButton { get; set; }
        public ButtonObject CancelButton { get; set; }

        public bool UnregisteredRestriction { get; set; }

        public bool IsPure1OptionVisible { get; set; }

        public NotifyObject<CollectorVersionOptions> CurrentlySelected { get; set; }
    }
}
