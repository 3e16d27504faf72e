using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.Models;
using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.SyvoVel.Controllers.Impl
{
    /// <summary>
    /// Checks arguments before servers are added through the server model.
    /// </summary>
    public class ServerController : IServerController
    {
        private readonly IServerModel _serverModel;

        public ServerController(IServerModel serverModel)
        {
            _serverModel = serverModel;
        }

        /// <summary>
        /// localhostServerAddress is optional and is passed on as given, including null.
        /// </summary>
        public async Task<Server> AddLocalServer(CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport, string localhostServerAddress = null)
        {
            var added = await _serverModel.AddLocalServer(cancellationToken, progressReport, localhostServerAddress);
            return added;
        }

        public async Task<Server> AddWmiServer(string serverAddress, string username, SecureString password, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
        {
            if (string.IsNullOrWhiteSpace(serverAddress))
            {
                throw new ArgumentOutOfRangeException(nameof(serverAddress), serverAddress, "Server Address must be provided.");
            }

            if (string.IsNullOrWhiteSpace(username))
            {
                throw new ArgumentOutOfRangeException(nameof(username), username, "Username must be provided.");
            }

            // A null or empty SecureString is rejected; its contents are never read here.
            if (password == null || password.Length <= 0)
            {
                throw new ArgumentException("Password must be provided", nameof(password));
            }

            var added = await _serverModel.AddWmiServer(serverAddress, username, password, cancellationToken, progressReport);
            return added;
        }

        public async Task ClearTemporaryData(CancellationToken cancellationToken)
        {
            await _serverModel.ClearTemporaryData(cancellationToken);
        }
    }
}
