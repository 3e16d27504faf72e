using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Kubernetes
{
    /// <summary>
    /// Interaction logic for UploadOptionsView.xaml (the Kubernetes output option page)
    /// </summary>
    public partial class UploadOptionsView : WizardPanelControl
    {
        public UploadOptionsView()
        {
            InitializeComponent();
        }
    }
}
