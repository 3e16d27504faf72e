using System;
using Microsoft.Extensions.DependencyInjection;
using GartaTro.SyvoVel.DomainObjects;

namespace GartaTro.SyvoVel.Models.Impl
{
    /// <summary>
    /// Maps a protocol to its discovery model, resolved from the service provider so that its own
    /// dependencies are injected.
    /// </summary>
    public class TargetModelFactory : ITargetModelFactory
    {
        private readonly IServiceProvider _serviceProvider;

        public TargetModelFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        }

        public ITargetModel GetTargetModel(CommunicationProtocol communicationProtocol)
        {
            switch (communicationProtocol)
            {
                case CommunicationProtocol.Wmi:
                    return _serviceProvider.GetRequiredService<WmiTargetModel>();
                case CommunicationProtocol.Ssh:
                    return _serviceProvider.GetRequiredService<SshTargetModel>();
                case CommunicationProtocol.ApiMetricService:
                    return _serviceProvider.GetRequiredService<VCenterModel>();
                case CommunicationProtocol.ActiveDirectory:
                    return _serviceProvider.GetRequiredService<ActiveDirectoryTargetModel>();
                default:
                    throw new ArgumentOutOfRangeException(nameof(communicationProtocol), communicationProtocol, "No discovery exists for this protocol.");
            }
        }
    }
}
