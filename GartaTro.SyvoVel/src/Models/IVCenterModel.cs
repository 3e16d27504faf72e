using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.DomainObjects.VCenter;

namespace GartaTro.SyvoVel.Models
{
    /// <summary>
    /// Reads a vCenter's inventory through the vSphere client: what it is, its datacenters and
    /// clusters, and (as the vCenter discovery model) its chosen hosts as servers.
    /// </summary>
    public interface IVCenterModel : ITargetModel
    {
        Task<AboutInfo> GetAboutInfo(string serverAddress, CancellationToken cancellationToken);
        Task<List<Datacenter>> GetDatacenters(string serverAddress, IRemoteCredential remoteCredential, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport);
    }
}
