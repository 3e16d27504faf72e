/*
 * Carries the title, body, OK caption and OK command for a one-button error dialog. The caller
 * sets every value.
 */
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Modals.ErrorViewModels
{
    public class ADSearchErrorViewModel
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string OkButtonText { get; set; }
        public ICommand OK { get; set; }
    }
}
