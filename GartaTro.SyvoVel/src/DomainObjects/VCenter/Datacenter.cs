/*
 * A datacenter of a vCenter with the clusters in its host folder, for the infrastructure
 * selection screen. The managed object ids are the vCenter's own; the host ids cover every host of
 * the datacenter, clustered or standalone.
 */
using System.Collections.Generic;

namespace GartaTro.SyvoVel.DomainObjects.VCenter
{
    public class Datacenter
    {
        public string ManagedObjectId { get; set; }
        public string Name { get; set; }
        public string VCenterInstanceUuid { get; set; }
        public List<Cluster> Clusters { get; set; }
        public List<string> HostSystemManagedObjectIds { get; set; }
        public List<string> DatastoreManagedObjectIds { get; set; }
    }
}
