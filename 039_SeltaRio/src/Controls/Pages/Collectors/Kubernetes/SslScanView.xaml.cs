using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Kubernetes
{
    /// <summary>
    /// Interaction logic for SslScanView.xaml (the Kubernetes SSL certificate check page)
    /// </summary>
    public partial class SslScanView : WizardPanelControl
    {
        public SslScanView()
        {
            InitializeComponent();
        }
    }
}
