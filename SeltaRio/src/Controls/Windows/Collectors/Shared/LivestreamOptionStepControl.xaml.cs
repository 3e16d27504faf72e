using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors.Shared
{
    /// <summary>
    /// Interaction logic for LivestreamOptionStepControl.xaml
    /// </summary>
    public partial class LivestreamOptionStepControl : WizardPanelControl
    {
        public LivestreamOptionStepControl()
        {
            InitializeComponent();
        }
    }
}
