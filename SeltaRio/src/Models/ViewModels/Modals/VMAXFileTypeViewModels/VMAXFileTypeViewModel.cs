/*
 * Dialog data for picking one of two file types, with a label for each type and captions and
 * commands for cancel and continue.
 */
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Modals.VMAXFileTypeViewModels
{
    public class VMAXFileTypeViewModel
    {
        public string WarningMessage { get; set; }
        public string TTPLabel { get; set; }
        public string BTPLabel { get; set; }
        public string CancelButtonText { get; set; }
        public string ContinueButtonText { get; set; }
        /// <summary>
        /// Nullable, so besides true and false it can hold null, which is also its starting value.
        /// </summary>
        public bool? TTPSelected { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand ContinueButtonAction { get; set; }

    }
}
