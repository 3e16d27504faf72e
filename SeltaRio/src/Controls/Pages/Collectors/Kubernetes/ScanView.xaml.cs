/*
 * Kubernetes scan step: progress and the status of each cluster.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Kubernetes
{
    public partial class ScanView : WizardPanelControl
    {
        public ScanView()
        {
            InitializeComponent();
        }
    }
}
