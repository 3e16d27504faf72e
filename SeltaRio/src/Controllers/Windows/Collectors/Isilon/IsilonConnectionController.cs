/*
 * Builds the Isilon connection step on the cluster selection control. The service supplies the
 * view model, which is then given duration options and a third paragraph rendered with hyperlinks.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Isilon;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;


namespace SeltaRio.Controllers.Windows.Collectors.Isilon
{
    public class IsilonConnectionController : CustomLinkedListController
    {
        private readonly IsilonConnectionService _service;

        public IsilonConnectionController(IStateManager stateManager, ITrace trace, ISslVerificationService sslVerificationService) : base(new _ClusterSelectionControl())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(trace, nameof(trace));
            _service = new IsilonConnectionService(this, stateManager, sslVerificationService, trace);
            _panel.DataContext = _service.GetViewModel();


            // The cast expects GetViewModel to return a ClusterSelectionViewModel.
            // SetDurationOptions fills it, and ParagraphThree is rendered into txbParagraphThree
            // with its links.
            var viewModel = (ClusterSelectionViewModel)_panel.DataContext;
            _service.SetDurationOptions(viewModel);
            _panel.AddHyperlinkText(ref ((_ClusterSelectionControl)_panel).txbParagraphThree, viewModel.ParagraphThree);
        }
    }
}
