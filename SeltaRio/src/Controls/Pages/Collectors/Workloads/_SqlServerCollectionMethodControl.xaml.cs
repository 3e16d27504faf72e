/*
 * SQL Server collection method: performance and configuration (through the server flow) or configuration only.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.Controls.Pages.Collectors.Workloads
{
    public partial class _SqlServerCollectionMethodControl : WizardPanelControl
    {
        public _SqlServerCollectionMethodControl()
        {
            InitializeComponent();
        }
    }
}
