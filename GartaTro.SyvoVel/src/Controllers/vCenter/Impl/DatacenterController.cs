using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.DomainObjects.VCenter;
using GartaTro.SyvoVel.Models;

namespace GartaTro.SyvoVel.Controllers.vCenter.Impl
{
    /// <summary>
    /// Checks the address and credential before the vCenter model lists the datacenters.
    /// </summary>
    public class DatacenterController : IDatacenterController
    {
        private readonly IVCenterModel _vCenterModel;

        public DatacenterController(IVCenterModel vCenterModel)
        {
            _vCenterModel = vCenterModel;
        }

        public async Task<List<Datacenter>> GetDatacenters(string serverAddress, IRemoteCredential remoteCredential, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
        {
            if (string.IsNullOrWhiteSpace(serverAddress))
            {
                throw new ArgumentOutOfRangeException(nameof(serverAddress), serverAddress, "Server Address must be provided.");
            }

            if (remoteCredential == null) throw new ArgumentNullException(nameof(remoteCredential));

            return await _vCenterModel.GetDatacenters(serverAddress, remoteCredential, cancellationToken, progressReport);
        }
    }
}
