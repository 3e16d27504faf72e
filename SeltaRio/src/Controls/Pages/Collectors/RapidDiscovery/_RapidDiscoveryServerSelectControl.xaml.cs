/*
 * Rapid Discovery's server list: the scans that find devices, the filters, the found devices and
 * the scans (WMI, SSH, vCenter) that collect from the selected ones.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.RapidDiscovery
{
    public partial class _RapidDiscoveryServerSelectControl : WizardPanelControl
    {
        public _RapidDiscoveryServerSelectControl()
        {
            InitializeComponent();
        }
    }
}
