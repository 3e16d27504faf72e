/*
 * Kubernetes save-as-SIOKIT (or inventory Excel) step: file name and folder.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Kubernetes
{
    public partial class SaveSiokitView : WizardPanelControl
    {
        public SaveSiokitView()
        {
            InitializeComponent();
        }
    }
}
