/*
 * Creates a connection progress dialog on demand. Each call passes the discovery model, the login
 * credentials dialog factory, the app runner, the message dialog service and the trace logger it
 * was given into a new view model. All dialogs from one factory share these same service
 * instances, while each dialog gets its own view model, which that dialog's own Close disposes.
 */
using SeltaRio.SyvoVel.LoginCredentials;
using SeltaRio.SyvoVel.ServerDiscovery;
using SeltaRio.SyvoVel.Shared;
using GartaTro.Collector.Common.Interfaces;

namespace SeltaRio.SyvoVel.ADConnectionsProgress.Impl
{
    public class ADConnectionsProgressModalFactory : IADConnectionsProgressModalFactory
    {
        private readonly IServerDiscoveryModel _serverDiscoveryModel;
        private readonly ILoginCredentialsModalFactory _loginCredentialsModalFactory;
        private readonly IAppRunner _appRunner;
        private readonly IMessageDialog _messageDialog;
        private readonly ITrace _logger;

        public ADConnectionsProgressModalFactory(
            IServerDiscoveryModel serverDiscoveryModel,
            ILoginCredentialsModalFactory loginCredentialsModalFactory,
            IAppRunner appRunner,
            IMessageDialog messageDialog,
            ITrace logger)
        {
            _serverDiscoveryModel = serverDiscoveryModel;
            _loginCredentialsModalFactory = loginCredentialsModalFactory;
            _appRunner = appRunner;
            _messageDialog = messageDialog;
            _logger = logger;
        }

        public IADConnectionsProgressModal Get()
        {
            // The factory keeps no state between calls, so two calls give two independent dialogs
            // that still share the services.
            var modal = new ADConnectionsProgressModal(
                new ADConnectionsProgressViewModel(
                    _serverDiscoveryModel,
                    _loginCredentialsModalFactory,
                    _appRunner,
                    _messageDialog,
                    _logger));
            
            return modal;
        }
    }
}
