/*
 * Runs the Networker3 connection step. It checks that the state manager and tracer are not null,
 * creates a Networker3ConnectionService with this controller, shared state, the SSL verification
 * service and the tracer, and binds the service's view model to a cluster selection control. No
 * field holds the service; it stays reachable through the view model and the controller reference
 * passed to it.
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
using SeltaRio.Services.Windows.Collectors.Networker3;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Next.Common;
using DotNetPLog;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json;
using static DotNetPLog.Strings;

namespace SeltaRio.Controllers.Windows.Collectors.Networker3
{
    public class Networker3ConnectionController : CustomLinkedListController
    {

        public Networker3ConnectionController(IStateManager stateManager, ITrace tracer, ISslVerificationService sslVerificationService) : base(new _ClusterSelectionControl())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));

            // The SSL verification service is passed on as given; only the state manager and
            // tracer are checked above.
            var service = new Networker3ConnectionService(this, stateManager, sslVerificationService, tracer);
            
            _panel.DataContext = service.GetViewModel();
        }
    }
}
