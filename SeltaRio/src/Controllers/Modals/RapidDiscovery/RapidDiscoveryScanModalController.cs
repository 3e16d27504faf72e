/*
 * Controller for the rapid-discovery scan modal; it sizes and titles the window from the caller's
 * view model.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;
using SeltaRio.Services.Modals.RapidDiscovery;
using System.Windows;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.RapidDiscovery
{
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryScanModalController : BaseModalController<RapidDiscoveryScanModal, RapidDiscoveryScanModalService>
    {
        #region Constructors
        public RapidDiscoveryScanModalController(RapidDiscoveryScanModalViewModel viewModel)
        {
            _service = new RapidDiscoveryScanModalService(this);
            _modal = new RapidDiscoveryScanModal();
            _modal.DataContext = _service.GetViewModel(viewModel);
            // A set ModalMaxWidth pins the width: for example, 600 makes both MaxWidth and Width
            // 600. A null value leaves the window's own sizing.
            if (viewModel.ModalMaxWidth != null)
            {
                _modal.MaxWidth = viewModel.ModalMaxWidth.Value;
                _modal.Width = viewModel.ModalMaxWidth.Value;
            }
            // The title comes from the caller's view model, not from the object GetViewModel
            // returned.
            _modal.Title = viewModel.WindowTitle;
        }
        #endregion
    }
}
