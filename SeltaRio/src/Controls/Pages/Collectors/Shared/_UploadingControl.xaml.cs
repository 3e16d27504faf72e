/*
 * Shows the progress of uploading the collected data.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Shared
{
    public partial class _UploadingControl : WizardPanelControl
    {
        public _UploadingControl()
        {
            InitializeComponent();
        }
    }
}
