/*
 * Data for a dialog with Close and DownloadCollector buttons. IsClosing is a plain settable flag.
 * ButtonObject resolves through the SeltaRio.Utility.CustomObjects import.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.QuitViewModels
{
    public class CollectorExpiredViewModel
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public bool IsClosing { get; set; }
        public ButtonObject Close { get; set; }
        public ButtonObject DownloadCollector { get; set; }
    }
}
