/*
 * Shows a generic loading modal under the AUTOMATE connection type, backed by AutomateService.
 */
using System.Diagnostics.CodeAnalysis;
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.GenericLoadingModal;
using SeltaRio.Services.Windows;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Modals.ConnectViaConfigControllers
{
    [ExcludeFromCodeCoverage]
    public class AutomateController :
        ConnectionControllerBaseTemp<GenericLoadingModal, AutomateService>
    {
        #region Constructors
        public AutomateController() : base(ConnectionType.AUTOMATE)
        {
            _service = new AutomateService(this);
            _modal = new GenericLoadingModal();
            _modal.DataContext = _service.GetViewModel();
        }
        #endregion Constructors

        #region Methods
        public void NextConnection()
        {
            // The controller keeps no state of its own, so the order of connections is decided
            // entirely by the service.
            _service.NextConnection();
        }
        #endregion Methods
    }
}
