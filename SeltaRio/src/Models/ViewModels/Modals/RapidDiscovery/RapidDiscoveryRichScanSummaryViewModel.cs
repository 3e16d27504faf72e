/*
 * Plain data for the richer scan summary: on top of the base summary, it carries a label and count
 * for successful hosts and VMs, and a scan count.
 */
#region Using Directives


#endregion

namespace SeltaRio.Models.ViewModels.Modals.RapidDiscovery
{
    public class RapidDiscoveryRichScanSummaryViewModel: RapidDiscoveryScanSummaryViewModel
    {
        public string SuccessHostText { get; set; }
        public uint SuccessHostCount { get; set; }

        public string SuccessVmText { get; set; }
        public uint SuccessVmCount { get; set; }

        public uint ScanCount { get; set; }
    }
}
