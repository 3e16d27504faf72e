/*
 * Family step of the PowerMax flow (older path): VMAX 1/2 (legacy) or VMAX3, each opening its own flow.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors
{
    public partial class _VMAXFamilyControl : WizardPanelControl
    {
        public _VMAXFamilyControl()
        {
            InitializeComponent();
        }
    }
}
