/*
 * Kubernetes closing step.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Kubernetes
{
    public partial class KubernetesCompleteView : WizardPanelControl
    {
        public KubernetesCompleteView()
        {
            InitializeComponent();
        }
    }
}
