using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.MessageModals
{
    /// <summary>
    /// The info modal: its message and buttons.
    /// </summary>
    public class InfoModalViewModel
    {
        public string Title { get; set; }
        public string Info { get; set; }
        public ButtonObject PrimaryButton { get; set; }
        public ButtonObject QuitButton { get; set; }
    }
}
