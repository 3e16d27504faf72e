/*
 * Runs the PowerProtect connection step. All three dependencies are checked for null first. A
 * PowerProtectConnectionService is then created with this controller, shared state, SSL
 * verification and the tracer, and its view model becomes the data context of a cluster selection
 * control. The service is kept in a field but is used only in the constructor.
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
using SeltaRio.Services.Windows.Collectors.PowerProtect;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Next.Common;
using DotNetPLog;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json;
using static DotNetPLog.Strings;

namespace SeltaRio.Controllers.Windows.Collectors.PowerProtect
{
    public class PowerProtectConnectionController : CustomLinkedListController
    {
        private readonly PowerProtectConnectionService _service;
        
        public PowerProtectConnectionController(IStateManager stateManager, ITrace tracer, ISslVerificationService sslVerificationService) : base(new _ClusterSelectionControl())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));
            Enforce.NotNull(sslVerificationService, nameof(sslVerificationService));
            
            // The service receives this controller, which lets it act on the step it belongs to.
            _service = new PowerProtectConnectionService(this, stateManager, sslVerificationService, tracer);
            
            _panel.DataContext = _service.GetViewModel();
        }
    }
}
