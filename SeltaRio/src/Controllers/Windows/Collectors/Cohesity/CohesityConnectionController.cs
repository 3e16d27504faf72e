/*
 * Builds the connection step for CohesityController's flow: a _ClusterSelectionControl panel bound
 * to the view model of a CohesityConnectionService that receives this controller and the shared
 * state manager.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Cohesity;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;

namespace SeltaRio.Controllers.Windows.Collectors.Cohesity
{
    public class CohesityConnectionController : CustomLinkedListController
    {
        #region Constructor

        public CohesityConnectionController(IStateManager stateManager, ITrace tracer) : base(new _ClusterSelectionControl())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));

            // The service is kept only in this local variable; the panel holds its view model
            // through DataContext.
            var service = new CohesityConnectionService(this, stateManager);
            _panel.DataContext = service.GetViewModel();
        }

        #endregion
    }
}
