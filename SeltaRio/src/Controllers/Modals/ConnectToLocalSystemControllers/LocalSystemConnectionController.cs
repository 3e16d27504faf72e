/*
 * Controller for the local-system connection modal, tagged ConnectionType.LOCAL. It gives a new
 * window the service's view model as its DataContext.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.ConnectToLocalSystemModals;
using SeltaRio.Services.Modals.ConnectToLocalSystemServices;
using SeltaRio.Utility.Enums;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.ConnectToLocalSystemControllers
{
    [ExcludeFromCodeCoverage]
    public class LocalSystemConnectionController : ConnectionControllerBaseTemp<LocalSystemConnectionModal, LocalSystemConnectionService>
    {
        #region Constructors
        public LocalSystemConnectionController(): base(ConnectionType.LOCAL)
        {
            _modal = new LocalSystemConnectionModal();
            _service = new LocalSystemConnectionService(this);
            _modal.DataContext = _service.GetViewModel();
        }
        #endregion
        #region Public Methods
        public void StartConnection()
        {
            // Only forwards the call. The service was given this controller, so it can update or
            // close this controller's modal.
            _service.StartConnection();
        }
        #endregion
    }
}
