/*
 * Kubernetes output option step: upload now, SIOKIT file or inventory Excel.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Kubernetes
{
    public partial class UploadOptionsView : WizardPanelControl
    {
        public UploadOptionsView()
        {
            InitializeComponent();
        }
    }
}
