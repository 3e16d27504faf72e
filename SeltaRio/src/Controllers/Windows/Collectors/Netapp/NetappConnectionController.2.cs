using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Netapp;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.Netapp
{
    /// <summary>
    ///  Business logic for the netapp cluster connection option
    /// </summary>
    public class NetappConnectionController : CustomLinkedListController
    {
        private readonly NetappConnectionService _service;

        /// <summary>
        ///  Basic constructor. Traces are not used as we have IState manager and we want to not expose this controller to outside.
        /// </summary>
        /// <param name="stateManager"></param>
        /// <param name="tracer"></param>
        public NetappConnectionController(IStateManager stateManager, ITrace tracer) : base(new _ClusterSelectionControl())
        {
            // The tracer is validated only; it is not stored or passed on.
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));
            _service = new NetappConnectionService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
            // The cast assumes the service returns a ClusterSelectionViewModel.
            ClusterSelectionViewModel viewModel = (ClusterSelectionViewModel)_panel.DataContext;

            _ClusterSelectionControl panel = (_ClusterSelectionControl)_panel;
            // Needs the bound view model, so it runs after DataContext is set.
            _panel.AddHyperlinkText(ref panel.txbParagraphThree, viewModel.ParagraphThree);
        }
    }
}
