/*
 * Runs the IBM Storwize connection step. It creates an IBMStorwizeConnectionService bound to this
 * controller and shared state, binds the service's view model to a cluster selection control, and
 * renders the view model's third paragraph as hyperlink text once, at construction.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.IBMStorwize;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;

namespace SeltaRio.Controllers.Windows.Collectors.IBMStorwize
{
    public class IBMStorwizeConnectionController : CustomLinkedListController
    {

        public IBMStorwizeConnectionController(IStateManager stateManager, ITrace tracer) : base(new _ClusterSelectionControl())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));

            var service = new IBMStorwizeConnectionService(this, stateManager);

            _panel.DataContext = service.GetViewModel();

            // The cast relies on GetViewModel returning a ClusterSelectionViewModel, because
            // ParagraphThree is read from it.
            var clusterViewModel = (ClusterSelectionViewModel)_panel.DataContext;

            var clusterControl = (_ClusterSelectionControl)_panel;
            _panel.AddHyperlinkText(ref clusterControl.txbParagraphThree, clusterViewModel.ParagraphThree);
        }
    }
}
