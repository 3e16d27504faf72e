/*
 * Holds the text and controls of a warning step that must be acknowledged before continuing:
 * caution paragraphs, an acceptance checkbox, and Cancel and Next buttons.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors.RapidDiscovery
{
    public class RapidDiscoveryWarningViewModel
    {
        /// <summary>
        /// Only the checkbox state and the two buttons are created; the text properties stay null
        /// until assigned.
        /// </summary>
        public RapidDiscoveryWarningViewModel()
        {
            AcceptWarningSelected = new NotifyObject<bool>();
            CancelButton = new ButtonObject();
            NextButton = new ButtonObject();
        }

        public string CautionText { get; set; }

        public string CredentialGroupsText { get; set; }

        public string PortScanningText { get; set; }

        public string OutroParagraph { get; set; }

        public string AcceptWarningCheckboxText { get; set; }

        public NotifyObject<bool> AcceptWarningSelected { get; set; }

        public ButtonObject CancelButton { get; set; }

        public ButtonObject NextButton { get; set; }
    }
}
