using System.Collections.ObjectModel;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.MessageModals
{
    /// <summary>
    /// The error modal: the message, optional technical details and list, and its buttons.
    /// </summary>
    public class ErrorModalViewModel
    {
        public string Title { get; set; }
        public string Error { get; set; }
        public ButtonObject PrimaryButton { get; set; }
        public ButtonObject QuitButton { get; set; }
        public ButtonObject HelpButton { get; set; }
        public ButtonObject ExpandTechDetailsButton { get; set; }
        public TextBoxObject TechDetails { get; set; }
        public CheckBoxObject IgnoreFutureErrors { get; set; }
        public ObservableCollection<string> MyList { get; set; }
        public NotifyObject<bool> ShowIgnoreFutureErrors { get; set; } = new NotifyObject<bool>();
        public NotifyObject<bool> ShowTechDetails { get; set; } = new NotifyObject<bool>();
        public NotifyObject<bool> TechDetailsIsExpanded { get; set; } = new NotifyObject<bool>();
        public NotifyObject<string> TechDetailsDropDownTitle { get; set; } = new NotifyObject<string>();
        public NotifyObject<bool> ShowList { get; set; } = new NotifyObject<bool>();
    }
}
