/*
 * Yes/no confirmation dialog data: a title, a body, and a caption and command for each of the two
 * buttons, all set by the caller.
 */
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Modals.QuitViewModels
{
    public class StopCollectorViewModel
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string NoButtonText { get; set; }
        public string YesButtonText { get; set; }
        public ICommand NoButtonAction { get; set; }        
        public ICommand YesButtonAction { get; set; }
    }
}
