/*
 * Entry-point IServerModel that forwards discovery to the protocol-specific model chosen by
 * ITargetModelFactory.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.GenAI.BusinessObjects;
using GartaTro.GenAI.DomainObjects;

namespace GartaTro.GenAI.Models.Impl
{
    public class ServerModel : IServerModel
    {
        private readonly ITargetModelFactory _targetModelFactory;

        public ServerModel(ITargetModelFactory targetModelFactory)
        {
            _targetModelFactory = targetModelFactory ?? throw new ArgumentNullException(nameof(targetModelFactory));
        }

        /// <summary>
        /// Always requests the Ssh model, whatever the credential's CommunicationProtocol says.
        /// With transient registration, each call gets a fresh Ssh.ServerModel, and its task is
        /// returned unchanged.
        /// </summary>
        public Task<List<Server>> Discover(string serverAddress, IRemoteCredential remoteCredential, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
            => _targetModelFactory.GetServerModel(CommunicationProtocol.Ssh).Discover(serverAddress, remoteCredential, cancellationToken, progressReport);
    }
}
