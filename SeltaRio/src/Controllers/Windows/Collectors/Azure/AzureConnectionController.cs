/*
 * Supplies the Azure connection step on the shared cloud-connection panel. The state manager goes
 * to AzureConnectionService, and the panel binds to the service's view model. The first paragraph
 * is passed on for hyperlink rendering. The tracer is checked for null but not used further here.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Windows.Collectors.Shared;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Azure;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;

namespace SeltaRio.Controllers.Windows.Collectors.Azure
{
    [ExcludeFromCodeCoverage]
    public class AzureConnectionController : CustomLinkedListController
    {
        private readonly AzureConnectionService _service;

        public AzureConnectionController(IStateManager stateManager, ITrace tracer)
            : base(new _CloudConnectionControl())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));

            _service = new AzureConnectionService(this, stateManager);
            // DataContext must be assigned before the view model is read back from it below.
            _panel.DataContext = _service.GetViewModel();

            // Both casts throw InvalidCastException unless the base panel is a
            // _CloudConnectionControl and the service returns a CloudConnectionViewModel.
            var panel = (_CloudConnectionControl)_panel;
            var viewModel = (CloudConnectionViewModel)_panel.DataContext;
            _panel.AddHyperlinkText(ref panel.txbParagraphOne, viewModel.ParagraphOne);
        }
    }
}
