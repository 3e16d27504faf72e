/*
 * Kubernetes certificate scan of the clusters named in the kubeconfig files; the user picks the clusters to collect.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Kubernetes
{
    public partial class SslScanView : WizardPanelControl
    {
        public SslScanView()
        {
            InitializeComponent();
        }
    }
}
