/*
 * Modal window that exposes the datacenters and clusters picked in it, plus the vCenter instance
 * UUID as a string.
 */
using System.Collections.Generic;
using SeltaRio.Controls.Modals;
using GartaTro.SyvoVel.DomainObjects.VCenter;

namespace SeltaRio.SyvoVel.VSphereInfrastructureSelection {
    public interface IVSphereInfrastructureSelectionModal : IModalWindow {
        List<Datacenter> SelectedDatacenters { get; }
        List<Cluster> SelectedClusters { get; }
        string VCenterInstanceUuid { get; }
    }
}
