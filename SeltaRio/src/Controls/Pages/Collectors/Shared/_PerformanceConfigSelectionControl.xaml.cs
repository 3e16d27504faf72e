/*
 * Data-collection-options step: configuration with performance, or configuration only.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Shared
{
    public partial class _PerformanceConfigSelectionControl : WizardPanelControl
    {
        public _PerformanceConfigSelectionControl()
        {
            InitializeComponent();
        }
    }
}
