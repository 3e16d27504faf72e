/*
 * Data for a dialog with Ignore and DownloadCollector buttons. IsContinuing is a plain settable
 * flag. ButtonObject resolves through the SeltaRio.Utility.CustomObjects import.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.QuitViewModels
{
    public class CollectorExpiringWarningViewModel
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public bool IsContinuing { get; set; }
        public ButtonObject Ignore { get; set; }
        public ButtonObject DownloadCollector { get; set; }
    }
}
