/*
 * Names the .siokit (or inventory .xlsx) file and its folder; also the backup step after an upload,
 * where the file can be skipped.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Shared
{
    public partial class _SaveSioKitControl : WizardPanelControl
    {
        public _SaveSioKitControl()
        {
            InitializeComponent();
        }
    }
}
