using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Modals.ConnectToRemoteServerControllers;
using SeltaRio.Controllers.Windows.Collectors.SyvoVel;
using SeltaRio.Services.Modals.ConnectToRemoteServerViewModels;
using SeltaRio.Controls.Modals.ConnectToRemoteServerModals;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.Modals.ConnectToRemoteServerViewModels;
using SeltaRio.Utility.Enums;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.ConnectToRemoteServerControllers
{
    [ExcludeFromCodeCoverage]
    public class RemoteServerConnectionController : ConnectionControllerBaseTemp<RemoteServerConnectionModal, RemoteServerConnectionService>
    {
        /// <summary>
        /// The base is given ConnectionType.REMOTE, and the Active Directory callback goes to the
        /// service rather than being kept here.
        /// </summary>
        public RemoteServerConnectionController(IActiveDirectoryConnectionCallback activeDirectoryConnectionCallback) : base(ConnectionType.REMOTE)
        {
            this._service = new RemoteServerConnectionService(this, activeDirectoryConnectionCallback);
            this._modal = new RemoteServerConnectionModal();
            this._modal.DataContext = _service.GetViewModel();
        }

        public void Retry()
        {
            // The DataContext is cast back to the view model the service supplied; the cast throws
            // if GetViewModel returns any other type. Retry reconnects using the current state of
            // that bound view model.
            RemoteServerConnectionViewModel serverConnectionViewModel = (RemoteServerConnectionViewModel)_modal.DataContext;

            _service.ConnectToRemote(serverConnectionViewModel);
        }
    }
}
