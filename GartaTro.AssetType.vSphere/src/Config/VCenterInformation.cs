/*
 * Holds what one vCenter query returns: the server address and user name of the connection, the
 * server's about info and the lists of inventory objects, which the adaptor fills in and
 * serializes to JSON.
 */
using GartaTro.vSphere.Client.DomainObjects;
using System.Collections.Generic;

namespace GartaTro.AssetType.vSphere.Config {

    public class VCenterInformation {
        public string ServerAddress { get; set; }
        public string Username { get; set; }
        public AboutInfo ServiceContentAboutInfo { get; set; }
        public List<ClusterComputeResource> ClusterComputeResources { get; set; }
        public List<Datacenter> Datacenters { get; set; }
        public List<Datastore> Datastores { get; set; }
        public List<HostSystem> HostSystems { get; set; }
        public List<VirtualMachine> VirtualMachines { get; set; }
        public List<Folder> Folders { get; set; }
    }
}
