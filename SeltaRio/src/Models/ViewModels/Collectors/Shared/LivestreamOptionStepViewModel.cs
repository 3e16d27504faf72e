/*
 * Holds the labels, notes, button texts and commands for the step that picks between the web
 * service, upload and inventory mode, plus an anonymize switch. Its flags tell the view whether
 * going back is allowed, whether the unregistered restriction applies, and which mode flags are
 * set.
 */
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.Shared
{
    public class LivestreamOptionStepViewModel
    {
        public LivestreamOptionStepViewModel()
        {
            // OfflineUploadMode is the only flag that starts true. SyvoVelMode, CanGoBack,
            // UnregisteredRestriction and IsAnonymizeVisible all start false.
            OfflineUploadMode = true;
        }

        public string HeaderText { get; set; }
        public string UseWebServiceLabel { get; set; }
        public string UseWebServiceNotes { get; set; }
        public string UploadLabel { get; set; }
        public string UploadNotes { get; set; }
        public string InventoryModeLabel { get; set; }
        public string InventoryModeNotes { get; set; }
        // Buttons
        public string BackButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string NextButtonText { get; set; }

        public string AnonymizeLabel { get; set; }
        /// <summary>
        /// AnonymizeEnabled is a wrapper, so a toggle raises a change on its Value, but it stays
        /// null until assigned. IsAnonymizeVisible is a plain bool and reports nothing when
        /// changed.
        /// </summary>
        public NotifyObject<bool> AnonymizeEnabled { get; set; }
        public bool IsAnonymizeVisible { get; set; }

        /// <summary>
        /// Controls whether the back button does anything
        /// </summary>
        public bool CanGoBack { get; set; }
        /// <summary>
        /// Controls the behavior of the screen when the unregistered restriction is applied.
        /// </summary>
        public bool UnregisteredRestriction { get; set; }
        public NotifyObject<CollectorRunOutputOptions> RunOption { get; set; }
        public bool SyvoVelMode { get; set; }
        public bool OfflineUploadMode { get; set; }
        public ICommand BackButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
    }
}
