/*
 * Runs the NetBackup2 connection step. It checks that the state manager and tracer are not null,
 * creates a NetBackup2ConnectionService bound to this controller and the shared state, and binds
 * the service's view model to a cluster selection control. No field holds the service, so it is
 * reached only through the view model it supplies and the controller reference it was given.
 */
using System.Windows;
using SeltaRio.Controllers.Windows.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Services.Windows.Collectors;
using SeltaRio.Services.Windows.Collectors.NetBackup2;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Next.Common;
using DotNetPLog;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json;
using static DotNetPLog.Strings;

namespace SeltaRio.Controllers.Windows.Collectors.NetBackup2
{
    public class NetBackup2ConnectionController : CustomLinkedListController
    {

        public NetBackup2ConnectionController(IStateManager stateManager, ITrace tracer) : base(new _ClusterSelectionControl())
        {
            // Null arguments are rejected here, before the panel's data context is set.
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));

            var service = new NetBackup2ConnectionService(this, stateManager);

            _panel.DataContext = service.GetViewModel();
        }
    }
}
