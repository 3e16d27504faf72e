/*
 * Connection step for PowerStore. It checks its dependencies and binds a cluster selection panel
 * to a view model from a connection service. The service is built with the state manager, an
 * SslVerificationService constructed with false, and the tracer.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services;
using SeltaRio.Services.Windows.Collectors.PowerStore;
using SeltaRio.Utility;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Common.Helper;

namespace SeltaRio.Controllers.Windows.Collectors.PowerStore
{
    public class PowerStoreConnectionController : CustomLinkedListController
    {
        public PowerStoreConnectionController(IStateManager stateManager, ITrace tracer) : base(new _ClusterSelectionControl())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));

            // The service is kept only in this local variable and is reachable afterwards only
            // through references it holds itself.
            PowerStoreConnectionService service = new PowerStoreConnectionService(this, stateManager, new GartaTro.Collector.Common.Http.SslVerificationService(false), tracer);
            _panel.DataContext = service.GetViewModel();
        }
    }
}
