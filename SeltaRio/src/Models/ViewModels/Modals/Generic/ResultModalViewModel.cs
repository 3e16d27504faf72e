using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.Generic
{
    /// <summary>
    /// The outcome of writing a file: open it or close.
    /// </summary>
    public class ResultModalViewModel
    {
        public string Title { get; set; }
        public bool IsSuccess { get; set; }
        public ButtonObject OpenExcelButton { get; set; } = new ButtonObject();
        public ButtonObject CloseButton { get; set; } = new ButtonObject();
    }
}
