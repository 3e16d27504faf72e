using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.MessageModals
{
    /// <summary>
    /// The success modal: its message and buttons.
    /// </summary>
    public class SuccessModalViewModel
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public ButtonObject PrimaryButton { get; set; }
        public ButtonObject QuitButton { get; set; }
    }
}
