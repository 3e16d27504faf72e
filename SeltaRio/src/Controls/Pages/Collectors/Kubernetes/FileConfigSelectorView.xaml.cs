/*
 * Kubernetes kubeconfig file selection step.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Kubernetes
{
    public partial class FileConfigSelectorView : WizardPanelControl
    {
        public FileConfigSelectorView()
        {
            InitializeComponent();
        }
    }
}
