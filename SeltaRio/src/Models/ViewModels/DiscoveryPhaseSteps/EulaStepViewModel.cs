/*
 * Holds the text and commands for a license agreement step: terms, a telemetry heading, four
 * data-category descriptions, button text, agree and disagree commands and an IsUnregistered flag.
 * All are plain auto-properties that raise no change notification.
 */
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.DiscoveryPhaseSteps
{
    public class EulaStepViewModel
    {
        public string Title { get; set; }
        public string TelemetryTitle { get; set; }
        public string Terms { get; set; }
        public string CancelButtonText { get; set; }
        public string ConfirmButtonText { get; set; }
        public string ClipboardDescription { get; set; }
        public string FolderDescription { get; set; }
        public string CloudDescription { get; set; }
        public string PeopleDescription { get; set; }
        public ICommand AgreeWithTerms { get; set; }
        public ICommand DisagreeWithTerms { get; set; }

        public bool IsUnregistered { get; set; }
    }
}
