/*
 * Dialog data with two choices, Continue and Close. Each choice is given as a caption string plus
 * an ICommand rather than as a button object.
 */
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Modals.QuitViewModels
{
    public class ImminentCollectorExpirationViewModel
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string ContinueButtonText { get; set; }
        public ICommand Continue { get; set; }
        public string CloseButtonText { get; set; }
        public ICommand Close { get; set; }
    }
}
