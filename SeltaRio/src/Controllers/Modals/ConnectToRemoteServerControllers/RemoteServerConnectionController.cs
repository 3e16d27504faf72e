/*
 * Runs a remote-server connection through a modal, with the base set to the REMOTE connection
 * type. The service receives this controller, an Active Directory connection callback and an SSL
 * verification service. Retry reuses the view model already bound to the modal, so the next
 * attempt starts from the same values.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Windows.Collectors.SyvoVel;
using SeltaRio.Services.Modals.ConnectToRemoteServerViewModels;
using System.Security;
using DotNetPLog;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Interfaces;

using SeltaRio.SyvoVel.RemoteServerConnection;
using SeltaRio.SyvoVel.RemoteServerConnection.Impl;
namespace SeltaRio.Controllers.Modals.ConnectToRemoteServerControllers
{
    [ExcludeFromCodeCoverage]
    public class RemoteServerConnectionController :
        ConnectionControllerBaseTemp<RemoteServerConnectionModal, RemoteServerConnectionService>
    {
        #region Constructors
        public RemoteServerConnectionController(
            IActiveDirectoryConnectionCallback activeDirectoryConnectionCallback,
            ISslVerificationService sslVerificationService) : base(ConnectionType.REMOTE)
        {
            // The fourth service argument is passed as null.
            _service = new RemoteServerConnectionService(this, activeDirectoryConnectionCallback, sslVerificationService, null);
            _modal = new RemoteServerConnectionModal();
            _modal.DataContext = _service.GetViewModel();
        }
        #endregion Constructors

        #region Methods
        public void Retry()
        {
            // The direct cast throws InvalidCastException if the DataContext is another type.
            var viewModel = (RemoteServerConnectionViewModel)_modal.DataContext;
            _service.ConnectToRemote(viewModel);
        }
        #endregion Methods
    }
}
