/*
 * Data for a dialog with Close and DownloadCollector buttons. ShouldPerformUpdate is a plain
 * settable flag.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.SoftwareUpdateViewModels
{
    public class NewVersionAvaliableViewModel
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public bool ShouldPerformUpdate { get; set; }
        public ButtonObject Close { get; set; }
        public ButtonObject DownloadCollector { get; set; }
    }
}
