/*
 * Controller for the download-new-version modal; building the controller also starts the service's
 * work.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.QuitModals;
using SeltaRio.Services.Modals.SoftwareUpdateServices;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.SoftwareUpdate
{
    [ExcludeFromCodeCoverage]
    public class DownloadSoftwareUpdateController : BaseModalController<DownloadNewVersionModal, DownloadNewVersionService>
    {
        #region Constructors
        public DownloadSoftwareUpdateController()
        {
            _service = new DownloadNewVersionService(this);
            _modal = new DownloadNewVersionModal
            {
                DataContext = _service.GetViewModel()
            };
            // Start runs after the DataContext is set but before any OpenModal call, so the work
            // begins while the window is still hidden.
            _service.Start();
        }
        #endregion
    }
}
