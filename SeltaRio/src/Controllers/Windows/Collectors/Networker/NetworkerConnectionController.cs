/*
 * Connection step reached from folder selection in NetworkerController's flow. It is built on a
 * _FileValidation panel instead of the cluster selection control and bound to the view model of a
 * NetworkerConnectionService that takes this controller and the shared state manager.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Collectors.State;
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Services.Windows.Collectors.Networker;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;

namespace SeltaRio.Controllers.Windows.Collectors.Networker
{
    [ExcludeFromCodeCoverage]
    public class NetworkerConnectionController : CustomLinkedListController
    {
        /// <summary>
        /// The service is kept in a field, whereas the Cohesity and Rubrik connection controllers
        /// keep theirs in a local variable.
        /// </summary>
        private readonly NetworkerConnectionService _service;

        public NetworkerConnectionController(IStateManager stateManager, ITrace tracer) : base(new _FileValidation())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));
           
           _service = new NetworkerConnectionService(this, stateManager);
           _panel.DataContext = _service.GetViewModel();

        }
    }
}
