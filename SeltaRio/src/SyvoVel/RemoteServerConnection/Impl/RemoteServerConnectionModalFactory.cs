/*
 * Creates the remote server dialog on demand. The factory holds the configuration, the credential
 * dialog factories, the discovery model, the infrastructure selection factory, the message dialog,
 * the app runner and the logger it is given. It passes the same references into a new view model
 * for each window it builds. It keeps no other state, so every dialog starts fresh.
 */
using GartaTro.Collector.Common.Interfaces;
using SeltaRio.SyvoVel.LoginCredentials;
using SeltaRio.SyvoVel.Shared;
using SeltaRio.Common.SshLoginCredentials;
using SeltaRio.SyvoVel.ServerDiscovery;
using SeltaRio.SyvoVel.VSphereInfrastructureSelection;

namespace SeltaRio.SyvoVel.RemoteServerConnection.Impl
{
    public class RemoteServerConnectionModalFactory : IRemoteServerConnectionModalFactory
    {
        private readonly ISyvoVelConfigModel _syvoVelConfigModel;
        private readonly ILoginCredentialsModalFactory _loginCredentialsModalFactory;
        private readonly ISshLoginCredentialsModalFactory _sshLoginCredentialsModalFactory;
        private readonly IAppRunner _appRunner;
        private readonly IServerDiscoveryModel _serverDiscoveryModel;
        private readonly IVSphereInfrastructureSelectionModalFactory _vSphereInfrastructureSelectionModalFactory;
        private readonly IMessageDialog _messageDialog;
        private readonly ITrace _logger;

        /// <summary>
        /// Stores the references as given, without null checks.
        /// </summary>
        public RemoteServerConnectionModalFactory
        (
            ISyvoVelConfigModel syvoVelConfigModel,
            ILoginCredentialsModalFactory loginCredentialsModalFactory,
            ISshLoginCredentialsModalFactory sshLoginCredentialsModalFactory,
            IAppRunner appRunner,
            IServerDiscoveryModel serverDiscoveryModel,
            IVSphereInfrastructureSelectionModalFactory vSphereInfrastructureSelectionModalFactory,
            IMessageDialog messageDialog,
            ITrace logger
        )
        {
            _syvoVelConfigModel = syvoVelConfigModel;
            _loginCredentialsModalFactory = loginCredentialsModalFactory;
            _sshLoginCredentialsModalFactory = sshLoginCredentialsModalFactory;
            _appRunner = appRunner;
            _serverDiscoveryModel = serverDiscoveryModel;
            _vSphereInfrastructureSelectionModalFactory = vSphereInfrastructureSelectionModalFactory;
            _messageDialog = messageDialog;
            _logger = logger;
        }
        
        
        /// <summary>
        /// A new window is built on every call because a WPF window cannot be shown again once it
        /// has been closed. The view model is new as well, so no address or selection carries over
        /// from an earlier dialog.
        /// </summary>
        public IRemoteServerConnectionModal Get()
        {
            return new RemoteServerConnectionModal(new RemoteServerConnectionViewModel(
                _syvoVelConfigModel,
                _loginCredentialsModalFactory,
                _sshLoginCredentialsModalFactory,
                _appRunner,
                _serverDiscoveryModel,
                _vSphereInfrastructureSelectionModalFactory,
                _messageDialog,
                _logger
            ));
        }
    }
}
