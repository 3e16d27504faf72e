/*
 * File step of the older file-import flows: browse for the exported files and list them.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors
{
    public partial class _FileSelection : WizardPanelControl
    {
        public _FileSelection()
        {
            InitializeComponent();
        }
    }
}
