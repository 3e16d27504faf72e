/*
 * Warning step shown before a connection goes on: the warning text with Back, Cancel and Continue.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors
{
    public partial class _WarningControl : WizardPanelControl
    {
        public _WarningControl()
        {
            InitializeComponent();
        }
    }
}
