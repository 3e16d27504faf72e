using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.PowerProtect;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.PowerProtect
{
    /// <summary>
    ///  Business logic for the Powerprotect cluster connection option
    /// </summary>
    public class PowerProtectConnectionController : CustomLinkedListController
    {
        /// <summary>
        /// Kept as a field so the service lives as long as the controller.
        /// </summary>
        private readonly PowerProtectConnectionService _service;

        /// <summary>
        ///  Basic constructor. Traces are not used as we have IState manager and we want to not expose this controller to outside.
        /// </summary>
        /// <param name="stateManager"></param>
        /// <param name="tracer"></param>
        public PowerProtectConnectionController(IStateManager stateManager, ITrace tracer) : base(new _ClusterSelectionControl())
        {
            // The tracer is validated but not passed to the service or stored.
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));
            _service = new PowerProtectConnectionService(this, stateManager);

            _panel.DataContext = _service.GetViewModel();
        }
    }
}
