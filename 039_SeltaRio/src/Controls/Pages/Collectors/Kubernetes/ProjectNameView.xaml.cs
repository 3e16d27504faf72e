using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Kubernetes
{
    /// <summary>
    /// Interaction logic for ProjectNameView.xaml (the Kubernetes project name page)
    /// </summary>
    public partial class ProjectNameView : WizardPanelControl
    {
        public ProjectNameView()
        {
            InitializeComponent();
        }
    }
}
