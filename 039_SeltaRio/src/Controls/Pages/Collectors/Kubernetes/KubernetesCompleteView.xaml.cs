using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Kubernetes
{
    /// <summary>
    /// Interaction logic for KubernetesCompleteView.xaml (the last page of the Kubernetes flow)
    /// </summary>
    public partial class KubernetesCompleteView : WizardPanelControl
    {
        public KubernetesCompleteView()
        {
            InitializeComponent();
        }
    }
}
