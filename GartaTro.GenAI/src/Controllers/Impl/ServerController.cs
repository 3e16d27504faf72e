/*
 * Validates the server address and passes discovery on to the injected IServerModel, returning its
 * task unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.GenAI.BusinessObjects;
using GartaTro.GenAI.DomainObjects;
using GartaTro.GenAI.Models;

namespace GartaTro.GenAI.Controllers.Impl
{
    public class ServerController : IServerController
    {
        private readonly IServerModel _serverModel;

        public ServerController(IServerModel serverModel)
        {
            _serverModel = serverModel ?? throw new ArgumentNullException(nameof(serverModel));
        }

        public Task<List<Server>> Discover(string serverAddress, IRemoteCredential remoteCredential, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
        {
            // Null, empty and whitespace-only addresses such as "  " are all rejected with
            // ArgumentNullException. The exception is thrown synchronously, before any task
            // exists. The credential and progress arguments pass through unchecked.
            if (string.IsNullOrWhiteSpace(serverAddress))
            {
                throw new ArgumentNullException(nameof(serverAddress));
            }

            return _serverModel.Discover(serverAddress, remoteCredential, cancellationToken, progressReport);
        }
    }
}
