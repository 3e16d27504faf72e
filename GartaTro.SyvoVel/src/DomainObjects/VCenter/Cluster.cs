/*
 * A compute cluster of a vCenter datacenter with the ids of its hosts and datastores.
 */
using System.Collections.Generic;

namespace GartaTro.SyvoVel.DomainObjects.VCenter
{
    public class Cluster
    {
        public string ManagedObjectId { get; set; }
        public string Name { get; set; }
        public List<string> HostSystemManagedObjectIds { get; set; }
        public List<string> DatastoreManagedObjectIds { get; set; }
    }
}
