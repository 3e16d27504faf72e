/*
 * Dialog data offering two choices, Ignore and Quit, each as a caption plus an ICommand. The model
 * holds no state of its own.
 */
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Modals.QuitViewModels
{
    public class VerifyIgnoreOrQuitViewModel
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string IgnoreButtonText { get; set; }
        public ICommand Ignore { get; set; }
        public string QuitButtonText { get; set; }
        public ICommand Quit { get; set; }
    }
}
