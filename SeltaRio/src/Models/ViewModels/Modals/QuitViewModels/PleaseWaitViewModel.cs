/*
 * Holds the title and message for a dialog that has no buttons or commands.
 */
namespace SeltaRio.Models.ViewModels.Modals.QuitViewModels
{
    public class PleaseWaitViewModel
    {
        public string Title { get; set; }
        public string Message { get; set; } 
    }
}
