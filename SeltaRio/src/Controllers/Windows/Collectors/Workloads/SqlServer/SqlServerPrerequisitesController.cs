/*
 * SQL Server prerequisites step, internal to its assembly, that binds the prerequisites service's
 * view model to its panel.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Pages.Collectors.Workloads;
using SeltaRio.Services.Windows.Collectors.Workloads.SqlServer;

namespace SeltaRio.Controllers.Windows.Collectors.Workloads.SqlServer
{
    class SqlServerPrerequisitesController : CustomLinkedListController
    {
        private readonly SqlServerPrerequisitesService _service;
        public SqlServerPrerequisitesController() : base(new _SqlServerPrerequisitesControl())
        {
            _service = new SqlServerPrerequisitesService(this);

            _panel.DataContext = _service.GetViewModel();
        }
    }
}
