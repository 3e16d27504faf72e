/*
 * Kubernetes project name step.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Kubernetes
{
    public partial class ProjectNameView : WizardPanelControl
    {
        public ProjectNameView()
        {
            InitializeComponent();
        }
    }
}
