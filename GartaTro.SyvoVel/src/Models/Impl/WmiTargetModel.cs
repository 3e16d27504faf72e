using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;

namespace GartaTro.SyvoVel.Models.Impl
{
    /// <summary>
    /// WMI discovery through the server model: a credential without user name is the local
    /// system, any other adds the remote server.
    /// </summary>
    public class WmiTargetModel : ITargetModel
    {
        private readonly IServerModel _serverModel;

        public WmiTargetModel(IServerModel serverModel)
        {
            _serverModel = serverModel;
        }

        public async Task<List<Server>> Discover(string serverAddress, IRemoteCredential remoteCredential, IServerFilter filter, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
        {
            var credential = remoteCredential.Credentials?.FirstOrDefault();
            var server = credential?.Username == null
                ? await _serverModel.AddLocalServer(cancellationToken, progressReport, serverAddress)
                : await _serverModel.AddWmiServer(serverAddress, credential.Username, credential.Password, cancellationToken, progressReport);

            server.RemoteCredential = remoteCredential;
            server.ServerAttributes = new Dictionary<string, string>();
            return new List<Server> { server };
        }
    }
}
