/*
 * Holds a title, a message and a single Close caption and command, for a dialog that can only be
 * dismissed.
 */
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Modals.QuitViewModels
{
    public class ExpiredOrObsoleteCollectorViewModel
    {
        public string Title {get; set;}
        public string Message { get; set; }
        public string CloseButtonText { get; set; }
        public ICommand Close { get; set; }
    }
}
