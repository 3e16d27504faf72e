/*
 * Builds the Isilon connection step on a cluster-selection panel. The service gets the state
 * manager and the panel binds to its view model. The service then fills duration options on that
 * same view model, and the third paragraph is passed on for hyperlink rendering. The trace is
 * checked for null but not used further here.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Isilon;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;

namespace SeltaRio.Controllers.Windows.Collectors.Isilon
{
    public class IsilonConnectionController : CustomLinkedListController
    {
        private readonly IsilonConnectionService _service;

        public IsilonConnectionController(IStateManager stateManager, ITrace trace)
            : base(new _ClusterSelectionControl())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(trace, nameof(trace));

            _service = new IsilonConnectionService(this, stateManager);
            // DataContext is assigned before the view model is read back and cast below.
            _panel.DataContext = _service.GetViewModel();

            // Throws InvalidCastException unless the service returns a ClusterSelectionViewModel.
            var viewModel = (SeltaRio.Models.ViewModels.Collectors.ClusterSelectionViewModel)_panel.DataContext;
            _service.SetDurationOptions(viewModel);

            _panel.AddHyperlinkText(ref ((_ClusterSelectionControl)_panel).txbParagraphThree, viewModel.ParagraphThree);
        }
    }
}
