using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors
{
    /// <summary>
    /// Interaction logic for _DpsDecommissioning.xaml
    /// </summary>
    public partial class _DpsDecommissioning : WizardPanelControl
    {
        public _DpsDecommissioning()
        {
            InitializeComponent();
        }
    }
}
