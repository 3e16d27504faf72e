/*
 * Builds the WelleVex connection step on a _ClusterSelectionControl panel, bound to the view model
 * of a WelleVexConnectionService that takes this controller and the shared state manager.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.WelleVex;
using GartaTro.Collector.Common.Helper;

namespace SeltaRio.Controllers.Windows.Collectors.DataProtection.WelleVex
{
    /// <summary>
    /// WelleVex connection page, reusing the cluster selection control.
    /// </summary>
    public class WelleVexConnectionController : CustomLinkedListController
    {
        #region Constructor

        public WelleVexConnectionController(IStateManager stateManager) : base(new _ClusterSelectionControl())
        {
            // Unlike the other connection controllers here, this one takes no tracer, so only the
            // state manager is checked.
            Enforce.NotNull(stateManager, nameof(stateManager));

            var service = new WelleVexConnectionService(this, stateManager);
            _panel.DataContext = service.GetViewModel();
        }

        #endregion
    }
}
