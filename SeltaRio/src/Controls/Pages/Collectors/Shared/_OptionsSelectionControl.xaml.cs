/*
 * Output-option step of the newer collector flows: upload now, create a package or inventory.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Shared
{
    public partial class _OptionsSelectionControl : WizardPanelControl
    {
        public _OptionsSelectionControl()
        {
            InitializeComponent();
        }
    }
}
