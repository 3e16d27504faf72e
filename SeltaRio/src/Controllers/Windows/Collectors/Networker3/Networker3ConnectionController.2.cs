using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Networker3;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.Networker3
{
    /// <summary>
    ///  Business logic for the Networker3 cluster connection option
    /// </summary>
    public class Networker3ConnectionController : CustomLinkedListController
    {
        /// <summary>
        ///  Basic constructor. Traces are not used as we have IState manager and we want to not expose this controller to outside.
        /// </summary>
        /// <param name="stateManager"></param>
        /// <param name="tracer"></param>
        public Networker3ConnectionController(IStateManager stateManager, ITrace tracer) : base(new _ClusterSelectionControl())
        {
            // The tracer must be non-null even though nothing here keeps it.
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));
            // Held in a local only; the panel's DataContext is the sole reference kept by this
            // controller.
            Networker3ConnectionService _service = new Networker3ConnectionService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
        }
    }
}
