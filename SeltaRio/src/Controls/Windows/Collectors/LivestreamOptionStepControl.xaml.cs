/*
 * Output-option step of the older (native engine) flows: upload now, back up to a package, or
 * inventory.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors.Shared
{
    public partial class LivestreamOptionStepControl : WizardPanelControl
    {
        public LivestreamOptionStepControl()
        {
            InitializeComponent();
        }
    }
}
