using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.Generic
{
    /// <summary>
    /// A wait message with one button.
    /// </summary>
    public class LoadingModalViewModel
    {
        public string Title { get; set; }
        public ButtonObject Button { get; set; }
    }
}
