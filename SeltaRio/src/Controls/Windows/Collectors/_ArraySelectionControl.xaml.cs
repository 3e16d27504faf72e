/*
 * Array-selection step (Compellent): pick one of the storage arrays the data manager reported.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors
{
    public partial class _ArraySelectionControl : WizardPanelControl
    {
        public _ArraySelectionControl()
        {
            InitializeComponent();
        }
    }
}
