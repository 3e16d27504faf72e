/*
 * Closing page of the newer flows that write a local file (file-system scan, VMAX).
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Shared.New
{
    public partial class _SuccessControl : WizardPanelControl
    {
        public _SuccessControl()
        {
            InitializeComponent();
        }
    }
}
