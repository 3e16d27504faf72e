using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Kubernetes
{
    /// <summary>
    /// Interaction logic for SaveSiokitView.xaml (the Kubernetes save-file page)
    /// </summary>
    public partial class SaveSiokitView : WizardPanelControl
    {
        public SaveSiokitView()
        {
            InitializeComponent();
        }
    }
}
