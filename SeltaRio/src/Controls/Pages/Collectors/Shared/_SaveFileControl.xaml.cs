/*
 * Save-file step of the newer flows: the output file name and folder.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Shared
{
    public partial class _SaveFileControl : WizardPanelControl
    {
        public _SaveFileControl()
        {
            InitializeComponent();
        }
    }
}
