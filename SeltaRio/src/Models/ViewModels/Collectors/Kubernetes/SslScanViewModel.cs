/*
 * Holds the cluster scan screen's state as NotifyObject wrappers, so code updates each Value and
 * bindings refresh. It covers scan progress, the selection summary flags, the cluster list and
 * three buttons. The constructor sets up the starting picture of a scan in progress.
 */
using System.Collections.ObjectModel;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors.Kubernetes
{
    public sealed class SslScanViewModel
    {
        public SslScanViewModel()
        {
            ProgressBarProgress = new NotifyObject<double>();
            // Starts as scanning, with the bar shown and nothing selected: NoneSelected is true
            // while AllSelected and PartialSelected are false, so only one of the three holds at
            // first.
            ProgressBarScanText = new NotifyObject<string> { Value="Scanning..."};
            ProgressBarVisible = new NotifyObject<bool> {Value=true};
            IsScanning = new NotifyObject<bool> {Value=true};
            HasAnySelected = new NotifyObject<bool>();
            CanStartCollection = new NotifyObject<bool>();
            AllSelected = new NotifyObject<bool>();
            PartialSelected = new NotifyObject<bool>();
            NoneSelected = new NotifyObject<bool> { Value=true};
            // The wrapper exists but its collection is not created here. The three buttons are
            // left null until the owner assigns them.
            ClusterList =new NotifyObject<ObservableCollection<SslClusterInfo>>();
        }
        public NotifyObject<double> ProgressBarProgress { get; set; }
        public NotifyObject<string> ProgressBarScanText { get; set; }
        public NotifyObject<bool> ProgressBarVisible { get; set; }
        public NotifyObject<bool> IsScanning { get; set; }
        public NotifyObject<bool> HasAnySelected { get; set; }
        public NotifyObject<bool> CanStartCollection { get; set; }
        public NotifyObject<bool> AllSelected { get; set; }
        public NotifyObject<bool> PartialSelected { get; set; }
        public NotifyObject<bool> NoneSelected { get; set; }

        public NotifyObject<ObservableCollection<SslClusterInfo>> ClusterList { get;set; }
        public ButtonObject SelectAllButton { get; set; }
        public ButtonObject BackButton { get; set; }
        public ButtonObject StartCollectionButton { get; set; }
    }
}
