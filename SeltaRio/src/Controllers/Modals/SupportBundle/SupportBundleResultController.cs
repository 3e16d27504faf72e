/*
 * Controller for the support-bundle result modal. The service turns the result model into a view
 * model that becomes the DataContext. Each non-blank final message is then written into its text
 * block with links.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.SupportBundle;
using SeltaRio.Models.ViewModels.Modals.SupportBundle;
using SeltaRio.Services.Modals.SupportBundle;
using SeltaRio.Utility;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.SupportBundle
{
    [ExcludeFromCodeCoverage]
    public class SupportBundleResultController : BaseModalController<SupportBundleResultModal, SupportBundleResultService>
    {
        #region Constructors
        public SupportBundleResultController(SupportBundleResultModel bundleModle)
        {
            _service = new SupportBundleResultService(this);
            _modal = new SupportBundleResultModal();
            SupportBundleResultViewModel viewModel = _service.GetViewModel(bundleModle);
            _modal.DataContext = viewModel;
            // Blank or whitespace-only messages are skipped, so those blocks keep whatever text
            // the window gives them.
            if (!string.IsNullOrWhiteSpace(viewModel.FinalMessageOne))
                _modal.FinalMessageOne.AddTextWithLinks(viewModel.FinalMessageOne);
            if (!string.IsNullOrWhiteSpace(viewModel.FinalMessageTwo))
                _modal.FinalMessageTwo.AddTextWithLinks(viewModel.FinalMessageTwo);
        }
        #endregion
    }
}
