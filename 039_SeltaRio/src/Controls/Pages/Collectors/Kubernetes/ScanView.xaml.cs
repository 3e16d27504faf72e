using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Kubernetes
{
    /// <summary>
    /// Interaction logic for ScanView.xaml (the Kubernetes cluster scan page)
    /// </summary>
    public partial class ScanView : WizardPanelControl
    {
        public ScanView()
        {
            InitializeComponent();
        }
    }
}
