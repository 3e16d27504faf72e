/*
 * Loading-modal controller of ConnectionType.AUTOMATE. The constructor wires an AutomateService
 * around this controller and binds a GenericLoadingModal to the service's view model.
 */
using DotNetPLog;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Services.Windows;
using SeltaRio.Controls.Modals.GenericLoadingModal;
using SeltaRio.Helper;
using SeltaRio.Utility.Enums;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.ConnectViaConfigControllers
{
    [ExcludeFromCodeCoverage]
    public class AutomateController : ConnectionControllerBaseTemp<GenericLoadingModal, AutomateService>
    {
        public AutomateController() : base(ConnectionType.AUTOMATE)
        {
            _service = new Services.Windows.AutomateService(this);
            _modal = new GenericLoadingModal();
            _modal.DataContext = (_service.GetViewModel());
        }

        /// <summary>
        /// Advances to the next connection by forwarding to the service.
        /// </summary>
        public void NextConnection()
        {
            _service.NextConnection();
        }
    }
}
