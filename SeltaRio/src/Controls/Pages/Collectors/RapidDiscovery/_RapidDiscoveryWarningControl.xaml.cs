/*
 * Rapid Discovery's opening warning: what the scans do on the network, to be accepted first.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.RapidDiscovery
{
    public partial class _RapidDiscoveryWarningControl : WizardPanelControl
    {
        public _RapidDiscoveryWarningControl()
        {
            InitializeComponent();
        }
    }
}
