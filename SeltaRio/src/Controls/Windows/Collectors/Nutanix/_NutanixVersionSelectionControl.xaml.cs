/*
 * The Nutanix API choice: Prism Central v4 or the legacy Prism Element v1/v2 API.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors.Nutanix
{
    public partial class _NutanixVersionSelectionControl : WizardPanelControl
    {
        public _NutanixVersionSelectionControl()
        {
            InitializeComponent();
        }
    }
}
