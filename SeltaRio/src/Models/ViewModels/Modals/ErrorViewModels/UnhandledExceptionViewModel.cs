/*
 * Holds what an unhandled-error dialog shows: a title, a body, the OK caption and command, a
 * PromptStopErrors flag and an IgnoreErrors field of bool.
 */
using System.Windows.Input;
using SeltaRio.Models.Classes;

namespace SeltaRio.Models.ViewModels.Modals.ErrorViewModels
{
    public class UnhandledExceptionViewModel
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string OkButtonText { get; set; }        
        public bool PromptStopErrors { get; set; }
        public Field<bool> IgnoreErrors { get; set; }
        public ICommand OK { get; set; }
    }
}
