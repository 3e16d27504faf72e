using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.NetBackup2;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.NetBackup2
{
    /// <summary>
    ///  Business logic for the NetBackup2 cluster connection option
    /// </summary>
    public class NetBackup2ConnectionController : CustomLinkedListController
    {
        /// <summary>
        ///  Basic constructor. Traces are not used as we have IState manager and we want to not expose this controller to outside.
        /// </summary>
        /// <param name="stateManager"></param>
        /// <param name="tracer"></param>
        public NetBackup2ConnectionController(IStateManager stateManager, ITrace tracer) : base(new _ClusterSelectionControl())
        {
            // Only the state manager goes to the service; the tracer is checked for null and then
            // dropped.
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));
            // The service is a local, so only the view model and whatever references it holds keep
            // it alive.
            NetBackup2ConnectionService _service = new NetBackup2ConnectionService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
        }
    }
}
