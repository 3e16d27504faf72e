/*
 * Oracle step: the folder of AWR reports, disk and capacity files, with the count of each kind
 * found and the licence confirmation the user must tick.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Windows.Collectors
{
    public partial class _OracleFileSelection : WizardPanelControl
    {
        public _OracleFileSelection()
        {
            InitializeComponent();
        }
    }
}
