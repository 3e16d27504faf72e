/*
 * Shows a summary of a rapid discovery scan. The view model goes to the service at construction,
 * and the service's returned view model is bound to the window.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;
using SeltaRio.Services.Modals.RapidDiscovery;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.RapidDiscovery
{
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryScanSummaryController : BaseModalController<RapidDiscoveryScanSummaryModal, RapidDiscoveryScanSummaryService>
    {
        public RapidDiscoveryScanSummaryController(RapidDiscoveryScanSummaryViewModel viewModel) : base()
        {
            // The service takes both this controller and the view model here, which is why
            // GetViewModel needs no argument below.
            _service = new RapidDiscoveryScanSummaryService(this, viewModel);

            _modal = new RapidDiscoveryScanSummaryModal()
            {
                DataContext = _service.GetViewModel()
            };
        }
    }
}
