/*
 * Holds the text, commands and password for a dialog with cancel and continue buttons. Every
 * property is filled by the caller, and IsCancelled is a plain settable flag.
 */
using System.Security;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Modals.ConnectToArrayViewModels
{
    public class UnityServiceViewModel
    {
        public string CancelButtonText { get; set; }
        public string ContinueButtonText { get; set; }
        public string HeaderText { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand ContinueButtonAction { get; set; }
        public SecureString Password { get; set; }
        public bool IsCancelled { get; set; }
    }
}
