using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Nutanix;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.Nutanix
{
    /// <summary>
    ///  Business logic for the Nutanix cluster connection option
    /// </summary>
    public class NutanixConnectionController : CustomLinkedListController
    {
        /// <summary>
        /// Kept as a field, unlike some sibling controllers, so the service outlives the
        /// constructor.
        /// </summary>
        private readonly NutanixConnectionService _service;

        /// <summary>
        ///  Basic constructor. Traces are not used as we have IState manager and we want to not expose this controller to outside.
        /// </summary>
        /// <param name="stateManager"></param>
        /// <param name="tracer"></param>
        public NutanixConnectionController(IStateManager stateManager, ITrace tracer) : base(new _ClusterSelectionControl())
        {
            // Both arguments are checked, but only the state manager is passed on; the tracer is
            // not used afterwards.
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));
            _service = new NutanixConnectionService(this, stateManager);

            _panel.DataContext = _service.GetViewModel();
            // The cast assumes GetViewModel returns a ClusterSelectionViewModel and throws
            // otherwise.
            ClusterSelectionViewModel viewModel = (ClusterSelectionViewModel)_panel.DataContext;

            // Duration options are set after binding, on the same instance the panel shows.
            _service.SetDurationOptions(viewModel);
        }
    }
}
