/*
 * Holds the text and bindable state for a header tab's content: software update check text and
 * status, plus the customer experience improvement program flag and its commands. The fixed
 * strings and flags are plain properties set once. The changing values are NotifyObject and
 * ButtonObject instances, which are created in the constructor and updated through their own
 * members.
 */
using System.Windows.Input;
using SeltaRio.Manager;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Windows.MainMenu
{
    public class HeaderTabContentViewModel
    {
        public bool IsUnregistered { get; set; }
        public string SoftwareUpdateTitle { get; set; }
        public string SoftwareUpdateIntro { get; set; }
        public string CheckUpdateTitle { get; set; }
        public string ParagraphOneText { get; set; }
        public string ParagraphTwoText { get; set; }
        public string ParagraphThreeText { get; set; }
        public string DownloadNow { get; set; }
        public bool CurrentStatus { get; set; }
        public SoftwareUpdateManagerResponse.CheckStatus ProgressCheck { get; set; }

        /// <summary>
        /// Creates every NotifyObject and ButtonObject up front, so callers and bindings can set
        /// their values without null checks. The two ICommand properties are not created here and
        /// stay null until they are assigned.
        /// </summary>
        public HeaderTabContentViewModel()
        {
            StatusInfoMessage = new NotifyObject<string>();
            StatusInfoMessageIcon = new NotifyObject<string>();
            NewVersionDownloadURL = new NotifyObject<string>();
            CheckUpdateRunning = new NotifyObject<bool>();
            SoftwareUpdateToggle = new ButtonObject();
            CheckUpdateButton = new ButtonObject();
            ShowCustomerExperienceImprovementProgram = new NotifyObject<bool>();
            CustomerExperienceImprovementProgram = new NotifyObject<bool>();
        }

        public NotifyObject<string> StatusInfoMessage { get; private set; }
        public NotifyObject<string> StatusInfoMessageIcon { get; private set; }
        public NotifyObject<string> NewVersionDownloadURL { get; private set; }
        public NotifyObject<bool> CheckUpdateRunning { get; private set; }
        public ButtonObject SoftwareUpdateToggle { get; private set; }
        public ButtonObject CheckUpdateButton { get; private set; }

        /// <summary>
        /// Unlike the notify objects above, these two have public setters, so their instances can
        /// be replaced after construction.
        /// </summary>
        public NotifyObject<bool> ShowCustomerExperienceImprovementProgram { get; set; }
        public NotifyObject<bool> CustomerExperienceImprovementProgram { get; set; }
        public ICommand CustomerExperienceImprovementProgramCommand { get; set; }
        public ICommand ShowCustomerExperienceImprovementProgramPopupCommand { get; set; }
    }
}
