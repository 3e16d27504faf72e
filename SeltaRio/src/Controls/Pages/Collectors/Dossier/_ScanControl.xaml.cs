/*
 * File-system scan in progress: files, size and status of each path.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Dossier
{
    public partial class _ScanControl : WizardPanelControl
    {
        public _ScanControl()
        {
            InitializeComponent();
        }
    }
}
