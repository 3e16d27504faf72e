/*
 * Shows the gathering step: start, projected end and remaining time, progress and the Stop button.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors.Shared
{
    public partial class _GatheringProgressControl : WizardPanelControl
    {
        public _GatheringProgressControl()
        {
            InitializeComponent();
        }
    }
}
