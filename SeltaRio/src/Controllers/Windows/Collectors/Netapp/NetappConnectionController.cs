/*
 * Runs the NetApp connection step. It creates a NetappConnectionService bound to this controller
 * and shared state, binds the service's view model to a cluster selection control, and renders the
 * view model's third paragraph as hyperlink text.
 */
using System.Windows;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Netapp;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;

namespace SeltaRio.Controllers.Windows.Collectors.Netapp
{
    public class NetappConnectionController : CustomLinkedListController
    {
        private readonly NetappConnectionService _service;

        public NetappConnectionController(IStateManager stateManager, ITrace tracer, ISslVerificationService sslVerificationService) : base(new _ClusterSelectionControl())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));

            _service = new NetappConnectionService(this, stateManager, sslVerificationService, tracer);

            _panel.DataContext = _service.GetViewModel();

            // The cast relies on GetViewModel returning a ClusterSelectionViewModel, because
            // ParagraphThree is read from it.
            var clusterViewModel = (ClusterSelectionViewModel)_panel.DataContext;

            var clusterControl = (_ClusterSelectionControl)_panel;
            // The paragraph is rendered once at construction, so later changes to ParagraphThree
            // do not reach the text block through this call.
            _panel.AddHyperlinkText(ref clusterControl.txbParagraphThree, clusterViewModel.ParagraphThree);
        }
    }
}
