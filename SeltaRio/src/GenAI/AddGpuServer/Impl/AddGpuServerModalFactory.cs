/*
 * Builds a new modal with a new view model on each Get call, so every dialog starts with an empty
 * address and idle progress. The discovery model, credentials factory, app runner and logger are
 * supplied once and shared by every view model it creates. As a result, servers added through one
 * dialog are seen by the duplicate check in the next.
 */
using SeltaRio.Common.SshLoginCredentials;
using SeltaRio.GenAI.ServerDiscovery;
using SeltaRio.SyvoVel.Shared;
using GartaTro.Collector.Common.Interfaces;
using System;

namespace SeltaRio.GenAI.AddGpuServer.Impl
{
    public class AddGpuServerModalFactory : IAddGpuServerModalFactory
    {
        private readonly IServerDiscoveryModel _serverDiscoveryModel;
        private readonly ISshLoginCredentialsModalFactory _sshLoginCredentialsModalFactory;
        private readonly IAppRunner _appRunner;
        private readonly ITrace _logger;

        public AddGpuServerModalFactory(
            IServerDiscoveryModel serverDiscoveryModel,
            ISshLoginCredentialsModalFactory sshLoginCredentialsModalFactory,
            IAppRunner appRunner,
            ITrace logger)
        {
            _serverDiscoveryModel = serverDiscoveryModel ?? throw new ArgumentNullException(nameof(serverDiscoveryModel));
            _sshLoginCredentialsModalFactory = sshLoginCredentialsModalFactory ?? throw new ArgumentNullException(nameof(sshLoginCredentialsModalFactory));
            _appRunner = appRunner ?? throw new ArgumentNullException(nameof(appRunner));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public IAddGpuServerModal Get()
        {
            return new AddGpuServerModal(new AddGpuServerViewModel(_serverDiscoveryModel, _sshLoginCredentialsModalFactory, _appRunner, _logger));
        }
    }
}
