using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;

namespace GartaTro.SyvoVel.Controllers
{
    /// <summary>
    /// Connects to servers and returns them as Server objects, reporting progress while it works.
    /// </summary>
    public interface IServerController
    {
        /// <summary>
        /// The address of the local host is optional and defaults to null.
        /// </summary>
        Task<Server> AddLocalServer(CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport, string localhostServerAddress = null);
        Task<Server> AddWmiServer(string serverAddress, string username, SecureString password, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport);
        Task ClearTemporaryData(CancellationToken cancellationToken);
    }
}
