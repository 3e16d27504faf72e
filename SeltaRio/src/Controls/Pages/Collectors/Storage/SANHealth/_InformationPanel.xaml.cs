/*
 * SAN Health information page: what to install, where to get the utility, and done/cancel.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Storage.SANHealth
{
    public partial class _InformationPanel : WizardPanelControl
    {
        public _InformationPanel()
        {
            InitializeComponent();
        }
    }
}
