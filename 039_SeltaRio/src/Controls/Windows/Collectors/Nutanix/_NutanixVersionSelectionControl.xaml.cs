using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors.Nutanix
{
    /// <summary>
    /// Interaction logic for _NutanixVersionSelectionControl.xaml
    /// </summary>
    public partial class _NutanixVersionSelectionControl : WizardPanelControl
    {
        public _NutanixVersionSelectionControl()
        {
            InitializeComponent();
        }
    }
}
