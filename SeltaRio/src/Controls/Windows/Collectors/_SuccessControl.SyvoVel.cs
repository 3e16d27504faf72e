/*
 * The inventory-report-saved panel of the server flow (V2) is the shared success page, built with
 * the flow's view model.
 */
using SeltaRio.SyvoVel.InventoryReportSaved;

namespace SeltaRio.Controls.Windows.Collectors
{
    public partial class _SuccessControl : IInventoryReportSavedView
    {
        public _SuccessControl(IInventoryReportSavedViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
