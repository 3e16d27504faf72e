/*
 * Array-ID (SID) step of the VMAX3 flow (native engine): pick one of the IDs in the chosen file.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors
{
    public partial class _SymIdSelectionControl : WizardPanelControl
    {
        public _SymIdSelectionControl()
        {
            InitializeComponent();
        }
    }
}
