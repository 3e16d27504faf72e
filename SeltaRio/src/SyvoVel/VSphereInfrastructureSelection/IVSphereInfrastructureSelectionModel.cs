/*
 * Loads vSphere inventory. PopulateInfrastructure returns a plain Task with no result, so the
 * loaded datacenters are reachable only through Datacenters. Read that property after awaiting the
 * task.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects.VCenter;

namespace SeltaRio.SyvoVel.VSphereInfrastructureSelection {
    public interface IVSphereInfrastructureSelectionModel {
        List<Datacenter> Datacenters { get; }
        Task PopulateInfrastructure(
            string serverAddress, string username, SecureString password,
            CancellationToken cancellationToken, IProgress<IProgressDetails> progress);
    }
}
