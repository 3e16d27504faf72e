/*
 * Connection step for 3PAR. It validates its arguments and binds a cluster selection panel to a
 * view model from ThreeParConnectionService. It then has the service fill in duration options on
 * that same view model.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.ThreePar;
using SeltaRio.Models.ViewModels.Collectors;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Helper;

namespace SeltaRio.Controllers.Windows.Collectors.ThreePar
{
    public class ThreeParConnectionController : CustomLinkedListController
    {
        public ThreeParConnectionController(IStateManager stateManager, ITrace tracer) : base(new _ClusterSelectionControl())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));

            // The service gets this controller and the state manager; the tracer is only
            // null-checked here.
            ThreeParConnectionService service = new ThreeParConnectionService(this, stateManager);
            _panel.DataContext = service.GetViewModel();

            // The DataContext must be set before this line, and the cast throws
            // InvalidCastException if the service returns another view model type.
            ClusterSelectionViewModel viewModel = (ClusterSelectionViewModel)_panel.DataContext;
            service.SetDurationOptions(viewModel);
        }
    }
}
