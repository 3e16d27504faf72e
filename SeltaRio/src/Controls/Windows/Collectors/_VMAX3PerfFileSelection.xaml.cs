/*
 * Performance-file step of the VMAX3/PowerMax flows: the performance archive(s), and for PowerMax 4 the implementation file.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors
{
    public partial class _VMAX3PerfFileSelection : WizardPanelControl
    {
        public _VMAX3PerfFileSelection()
        {
            InitializeComponent();
        }
    }
}
