/*
 * Builds the connection step for RubrikController on a _ClusterSelectionControl panel and binds it
 * to the view model of a RubrikConnectionService given this controller and the shared state
 * manager.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Rubrik;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;

namespace SeltaRio.Controllers.Windows.Collectors.Rubrik
{
    public class RubrikConnectionController : CustomLinkedListController
    {
        #region Constructor

        public RubrikConnectionController(IStateManager stateManager, ITrace tracer) : base(new _ClusterSelectionControl())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));

            // The service is kept only in this local variable; the panel holds its view model
            // through DataContext.
            var service = new RubrikConnectionService(this, stateManager);
            _panel.DataContext = service.GetViewModel();
        }

        #endregion
    }
}
