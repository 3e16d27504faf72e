using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Kubernetes
{
    /// <summary>
    /// Interaction logic for FileConfigSelectorView.xaml (the KubeConfig file selection page)
    /// </summary>
    public partial class FileConfigSelectorView : WizardPanelControl
    {
        public FileConfigSelectorView()
        {
            InitializeComponent();
        }
    }
}
