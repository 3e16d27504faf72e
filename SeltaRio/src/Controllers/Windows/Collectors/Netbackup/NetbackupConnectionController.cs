using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Netbackup;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.Netbackup
{
    /// <summary>
    ///  Business logic for the netbackup cluster connection option
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class NetbackupConnectionController : CustomLinkedListController
    {
        /// <summary>
        /// Kept for the controller's lifetime.
        /// </summary>
        private readonly NetbackupConnectionService _service;

        /// <summary>
        ///  Basic constructor. Traces are not used as we have IState manager and we want to not expose this controller to outside.
        /// </summary>
        /// <param name="stateManager"></param>
        /// <param name="tracer"></param>
        public NetbackupConnectionController(IStateManager stateManager, ITrace tracer) : base(new _FileValidation())
        {
            // The tracer is checked but not stored.
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));
            _service = new NetbackupConnectionService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
        }
    }
}
