/*
 * First step of the PowerMax flow: choose the SYMAPI database (.bin) file the array IDs are read from.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors
{
    public partial class _VMAXFamilyControlV2 : WizardPanelControl
    {
        public _VMAXFamilyControlV2()
        {
            InitializeComponent();
        }
    }
}
