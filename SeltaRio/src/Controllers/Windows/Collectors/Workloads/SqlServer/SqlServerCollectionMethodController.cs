/*
 * SQL Server collection method step. It creates a service bound to this controller and keeps the
 * service's view model in a read-only property. The panel binds to that same instance.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Utility;
using SeltaRio.Controls.Pages.Collectors.Workloads;
using SeltaRio.Services.Windows.Collectors.Workloads.SqlServer;
using SeltaRio.Models.ViewModels.Collectors.Workloads;

namespace SeltaRio.Controllers.Windows.Collectors.Workloads.SqlServer
{
    public class SqlServerCollectionMethodController : CustomLinkedListController
    {
        private readonly SqlServerCollectionMethodService _sqlServerCollectionMethodService;
        /// <summary>
        /// Assigned once in the constructor, so readers of this property and the panel's bindings
        /// share one view model object.
        /// </summary>
        public SqlServerCollectionMethodViewModel ViewModel { get; }
        public SqlServerCollectionMethodController() : base(new _SqlServerCollectionMethodControl())
        {
            _sqlServerCollectionMethodService = new SqlServerCollectionMethodService(this);

            ViewModel = _sqlServerCollectionMethodService.GetViewModel();
            _panel.DataContext = ViewModel;
        }
    }
}
