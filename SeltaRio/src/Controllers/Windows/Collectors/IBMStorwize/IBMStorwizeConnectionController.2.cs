using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.IBMStorwize;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;

namespace SeltaRio.Controllers.Windows.Collectors.IBMStorwize
{
    /// <summary>
    ///  Business logic for the IBMStorwize cluster connection option
    /// </summary>
    public class IBMStorwizeConnectionController : CustomLinkedListController
    {
        /// <summary>
        ///  Basic constructor. Traces are not used as we have IState manager and we want to not expose this controller to outside.
        /// </summary>
        /// <param name="stateManager"></param>
        /// <param name="tracer"></param>
        public IBMStorwizeConnectionController(IStateManager stateManager, ITrace tracer) : base(new _ClusterSelectionControl())
        {
            // The tracer is checked for null but not used afterwards.
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));
            IBMStorwizeConnectionService _service = new IBMStorwizeConnectionService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
            // The cast assumes GetViewModel returns a ClusterSelectionViewModel.
            ClusterSelectionViewModel viewModel = (ClusterSelectionViewModel)_panel.DataContext;

            _ClusterSelectionControl panel = (_ClusterSelectionControl)_panel;
            // Runs after DataContext is set, because the paragraph text comes from the bound view
            // model.
            _panel.AddHyperlinkText(ref panel.txbParagraphThree, viewModel.ParagraphThree);
        }
    }
}
