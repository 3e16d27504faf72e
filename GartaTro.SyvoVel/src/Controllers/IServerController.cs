using System;
using System.Collections.Generic;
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
        /// <summary>
        /// Finds the servers reachable at an address with a credential, through the model of the
        /// credential's protocol: one server for WMI and SSH, the chosen hosts of a vCenter, or the
        /// computers of an Active Directory path. The filter comes from GetServerFilter.
        /// </summary>
        Task<List<Server>> Discover(string serverAddress, IRemoteCredential remoteCredential, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport, IServerFilter filter = null);
        /// <summary>
        /// Builds the filter of the credential's protocol from the screen's named values.
        /// </summary>
        IServerFilter GetServerFilter(IRemoteCredential remoteCredential, Dictionary<string, object> filterData);
    }
}
