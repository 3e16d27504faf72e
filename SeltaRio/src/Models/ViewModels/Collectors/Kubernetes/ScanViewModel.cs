/*
 * The scan step, its start and remaining time, progress, one row per cluster with its status, and
 * the totals; the Kubernetes ScanService uses it.
 */
using System.Collections.ObjectModel;
using System.Windows;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors.Kubernetes
{
    public class ScanViewModel
    {
        public string CollectionStartLabel { get; set; }
        public string CollectionStartFormatted { get; set; }
        public string TimeRemainingLabel { get; set; }
        public NotifyObject<string> TimeRemaining { get; set; } = new NotifyObject<string>();
        public NotifyObject<bool> ProgressBarVisible { get; set; } = new NotifyObject<bool>();
        public NotifyObject<double> ProgressBarProgress { get; set; } = new NotifyObject<double>();
        public NotifyObject<string> ProgressBarScanText { get; set; } = new NotifyObject<string>();
        public string ClusterLabel { get; set; }
        public string StatusLabel { get; set; }
        public NotifyObject<ObservableCollection<ClusterScanInfo>> ClusterList { get; set; } = new NotifyObject<ObservableCollection<ClusterScanInfo>> { Value = new ObservableCollection<ClusterScanInfo>() };
        public NotifyObject<int> TotalCompletes { get; set; } = new NotifyObject<int>();
        public NotifyObject<int> TotalErrors { get; set; } = new NotifyObject<int>();
        public NotifyObject<int> TotalWarnings { get; set; } = new NotifyObject<int>();
        public ButtonObject Cancel { get; set; }
        public ButtonObject Next { get; set; }
    }

    /// <summary>
    /// One cluster of the scan and its current status.
    /// </summary>
    public class ClusterScanInfo
    {
        public string Cluster { get; set; }
        public NotifyObject<GartaTro.AssetType.Kubernetes.Models.ClusterStatus> Status { get; set; }
        public NotifyObject<string> StatusText { get; set; }
    }
}
