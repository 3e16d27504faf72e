using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.DomainObjects.VCenter;

namespace GartaTro.SyvoVel.Controllers.vCenter
{
    /// <summary>
    /// Lists the datacenters of a vCenter with their clusters, for the user to pick what to collect.
    /// </summary>
    public interface IDatacenterController
    {
        Task<List<Datacenter>> GetDatacenters(string serverAddress, IRemoteCredential remoteCredential, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport);
    }
}
