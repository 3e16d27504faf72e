/*
 * Plain holder for the saved-configuration prompt: title, instructions, three button labels, a
 * don't-show-again checkbox label, and cancel, use and do-not-use commands, none raising change
 * notification.
 */
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.DiscoveryPhaseSteps
{
    public class SavedConfigurationStepViewModel
    {
        public string Title { get; set; }
        public string Instructions { get; set; }
        public string CancelButtonText { get; set; }
        public string NoButtonText { get; set; }
        public string ConfirmButtonText { get; set; }
        public string DontShowAgainCheckboxText { get; set; }

        public ICommand Cancel { get; set; }
        public ICommand UseSavedConfig { get; set; }
        public ICommand DoNotUseSavedConfig { get; set; }
    }
}
