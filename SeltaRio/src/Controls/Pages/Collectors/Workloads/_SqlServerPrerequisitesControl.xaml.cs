/*
 * SQL Server prerequisites: platforms, connectivity and permissions a collection needs.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Workloads
{
    public partial class _SqlServerPrerequisitesControl : WizardPanelControl
    {
        public _SqlServerPrerequisitesControl()
        {
            InitializeComponent();
        }
    }
}
