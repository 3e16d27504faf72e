/*
 * Describes one scanned cluster in the selection list: its address, its connection status and
 * text, its certificate status and text, whether it is selected, and whether its checkbox may be
 * toggled. Each field is a NotifyObject, so a row updates in place when the scan fills it in.
 */
using GartaTro.AssetType.Kubernetes.Models;
using System.Security.Cryptography.X509Certificates;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors.Kubernetes
{
    public sealed class SslClusterInfo
    {
        public SslClusterInfo()
        {
            ClusterAddress = new NotifyObject<string>();
            Status = new NotifyObject<ClusterStatus>();
            ConnectionStatusText = new NotifyObject<string>();
            SslCertificateStatus = new NotifyObject<SslCertificateStatus>();
            SslCertificateStatusText = new NotifyObject<string>();
            IsSelected = new NotifyObject<bool>();
            // Checkboxes start enabled and unselected.
            IsCheckboxEnabled = new NotifyObject<bool>{Value=true};
        }
        public NotifyObject<string> ClusterAddress { get;set; }
        public NotifyObject<ClusterStatus> Status { get;set; }
        public NotifyObject<string> ConnectionStatusText { get;set; }
        public NotifyObject<SslCertificateStatus> SslCertificateStatus { get;set; }
        public NotifyObject<string> SslCertificateStatusText { get;set; }
        public NotifyObject<bool> IsSelected { get;set; }
        public NotifyObject<bool> IsCheckboxEnabled { get;set; }
    }
}
