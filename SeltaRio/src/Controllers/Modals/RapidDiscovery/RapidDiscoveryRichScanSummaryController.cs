/*
 * The scan summary that also counts the hosts and virtual machines collected;
 * RapidDiscoveryServerSelectService opens it after a vCenter scan. It fills the common summary texts
 * through RapidDiscoveryScanSummaryService and closes itself on OK.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;
using SeltaRio.Services.Modals.RapidDiscovery;

namespace SeltaRio.Controllers.Modals.RapidDiscovery
{
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryRichScanSummaryController : BaseModalController<RapidDiscoveryRichScanSummaryModal, RapidDiscoveryScanSummaryService>
    {
        public RapidDiscoveryRichScanSummaryController(RapidDiscoveryRichScanSummaryViewModel viewModel) : base()
        {
            _service = new RapidDiscoveryScanSummaryService(null, viewModel);
            _service.GetViewModel();
            viewModel.Title = "vCenter Scan Summary";
            viewModel.Paragraph = "The vCenter scan has completed.";
            viewModel.SuccessHostText = "Host(s) collected successfully.";
            viewModel.SuccessVmText = "Virtual machine(s) collected successfully.";
            viewModel.OkButton.SetCommand(_ => CloseModal());

            _modal = new RapidDiscoveryRichScanSummaryModal()
            {
                DataContext = viewModel
            };
        }
    }
}
