/*
 * Array-ID (SID) step of the PowerMax flow: the IDs the SYMAPI database lists, with model and support status.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors
{
    public partial class _SymIdSelectionControlV2 : WizardPanelControl
    {
        public _SymIdSelectionControlV2()
        {
            InitializeComponent();
        }
    }
}
