/*
 * Shows the progress of writing the collected data to the .siokit or inventory file.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Shared
{
    public partial class _PackagingControl : WizardPanelControl
    {
        public _PackagingControl()
        {
            InitializeComponent();
        }
    }
}
