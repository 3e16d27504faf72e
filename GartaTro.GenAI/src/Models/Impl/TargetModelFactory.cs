/*
 * Maps a CommunicationProtocol to the IServerModel that handles it. The model is resolved from the
 * service provider, so its own dependencies are injected.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using GartaTro.GenAI.DomainObjects;
using GartaTro.GenAI.Models.Impl.Ssh;

namespace GartaTro.GenAI.Models.Impl
{
    public class TargetModelFactory : ITargetModelFactory
    {
        private readonly IServiceProvider _serviceProvider;

        public TargetModelFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        }

        public IServerModel GetServerModel(CommunicationProtocol communicationProtocol)
        {
            switch (communicationProtocol)
            {
                case CommunicationProtocol.Ssh:
                    // GetRequiredService throws InvalidOperationException when Ssh.ServerModel is
                    // not registered.
                    return _serviceProvider.GetRequiredService<Ssh.ServerModel>();
                default:
                    // Any value other than Ssh, such as an integer cast to the enum, yields null
                    // rather than throwing.
                    return null;
            }
        }
    }
}
