/*
 * SQL Server connection step. It null-checks its dependencies and builds a connection service from
 * the state manager and a ConnectionTester that wraps the tracer. The service's view model is
 * bound to the selection panel.
 */
using SeltaRio.Controllers;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Services.Collectors.State;
using GartaTro.AssetType.SqlServer;
using SeltaRio.Services.Windows.Collectors.Workloads.SqlServer;
using SeltaRio.Controls.Pages.Collectors.Workloads;
using SeltaRio.Utility;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Helper;

namespace SeltaRio.Controllers.Windows.Collectors.Workloads.SqlServer
{
    public class SqlServerConnectionController : CustomLinkedListController
    {
        private readonly SqlServerConnectionService _service;
        public SqlServerConnectionController(IStateManager stateManager, ITrace tracer) : base(new _SqlServerSelectionControl())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));
            // The tracer is used only to build the ConnectionTester; the service receives the
            // tester, not the tracer.
            _service = new SqlServerConnectionService(this, stateManager, new ConnectionTester(tracer));

            _panel.DataContext = _service.GetViewModel();
        }
    }
}
