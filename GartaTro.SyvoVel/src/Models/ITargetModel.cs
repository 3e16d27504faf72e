using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;

namespace GartaTro.SyvoVel.Models
{
    /// <summary>
    /// Discovery over one protocol: the servers found at an address with a credential. Every
    /// server returned carries the credential and its discovery attributes.
    /// </summary>
    public interface ITargetModel
    {
        Task<List<Server>> Discover(string serverAddress, IRemoteCredential remoteCredential, IServerFilter filter, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport);
    }
}
