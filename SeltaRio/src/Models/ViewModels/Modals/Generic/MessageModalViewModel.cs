using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.Generic
{
    /// <summary>
    /// A plain message with one closing button.
    /// </summary>
    public class MessageModalViewModel
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public ButtonObject QuitButton { get; set; }
    }
}
