/*
 * Backs the cluster scan page of the Kubernetes flow: start time, progress bar, the clusters with
 * their status and the totals. Written from its ScanService.
 */
using System.Collections.ObjectModel;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors.Kubernetes
{
    public class ScanViewModel
    {
        public ScanViewModel()
        {
            ProgressBarVisible = new NotifyObject<bool>();
            ProgressBarProgress = new NotifyObject<double>();
            ProgressBarScanText = new NotifyObject<string>();
            TimeRemaining = new NotifyObject<string>();
            ClusterList = new NotifyObject<ObservableCollection<ClusterScanInfo>> { Value = new ObservableCollection<ClusterScanInfo>() };
            TotalCompletes = new NotifyObject<int>();
            TotalErrors = new NotifyObject<int>();
            TotalWarnings = new NotifyObject<int>();
        }

        public string CollectionStartLabel { get; set; }
        public string CollectionStartFormatted { get; set; }
        public string TimeRemainingLabel { get; set; }
        public NotifyObject<string> TimeRemaining { get; set; }
        public NotifyObject<bool> ProgressBarVisible { get; set; }
        public NotifyObject<double> ProgressBarProgress { get; set; }
        public NotifyObject<string> ProgressBarScanText { get; set; }
        public string ClusterLabel { get; set; }
        public string StatusLabel { get; set; }
        public NotifyObject<ObservableCollection<ClusterScanInfo>> ClusterList { get; set; }
        public NotifyObject<int> TotalCompletes { get; set; }
        public NotifyObject<int> TotalErrors { get; set; }
        public NotifyObject<int> TotalWarnings { get; set; }
        public ButtonObject Cancel { get; set; }
        public ButtonObject Next { get; set; }
    }

    /// <summary>
    /// One cluster row of the scan page, updated from the adaptor's cluster callbacks.
    /// </summary>
    public class ClusterScanInfo
    {
        public string Cluster { get; set; }
        public NotifyObject<GartaTro.AssetType.Kubernetes.Models.ClusterStatus> Status { get; set; }
        public NotifyObject<string> StatusText { get; set; }
    }
}
