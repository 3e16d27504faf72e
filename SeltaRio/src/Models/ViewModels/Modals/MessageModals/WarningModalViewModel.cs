using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.MessageModals
{
    /// <summary>
    /// The warning modal: its message and buttons.
    /// </summary>
    public class WarningModalViewModel
    {
        public string Title { get; set; }
        public string Warning { get; set; }
        public ButtonObject PrimaryButton { get; set; }
        public ButtonObject QuitButton { get; set; }
    }
}
