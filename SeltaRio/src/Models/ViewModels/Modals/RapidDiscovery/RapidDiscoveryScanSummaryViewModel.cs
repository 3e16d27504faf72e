/*
 * The summary after a scan, how many targets succeeded and failed, for which scan;
 * RapidDiscoveryServerSelectService, RapidDiscoveryScanSummaryService and
 * RapidDiscoveryRichScanSummaryViewModel use it.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.RapidDiscovery
{
    public class RapidDiscoveryScanSummaryViewModel
    {
        public CredentialManagerSource ScanType { get; set; }
        public string Title { get; set; }
        public string Paragraph { get; set; }
        public uint SuccessCount { get; set; }
        public uint FailCount { get; set; }
        public string SuccessText { get; set; }
        public string FailText { get; set; }
        public bool IsSuccessSectionVisible { get; set; }
        public bool IsFailedSectionVisible { get; set; }
        public ButtonObject OkButton { get; set; }
    }
}
