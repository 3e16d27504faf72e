/*
 * Error dialog data with one OK button. ButtonObject resolves to the type in this same namespace,
 * and IgnoreErrors is a Field of bool.
 */
using SeltaRio.Models.Classes;

namespace SeltaRio.Models.ViewModels.Modals.ErrorViewModels
{
    public class GenericErrorViewModel
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public bool PromptStopErrors { get; set; }
        public Field<bool> IgnoreErrors { get; set; }
        public ButtonObject OkButton { get; set; }
    }
}
