/*
 * Holds a cluster's name, the hostnames of its nodes and its shared disks.
 */
using System.Collections.Generic;
namespace GartaTro.SyvoVel.DomainObjects
{
    public class Cluster
    {
        public string Name { get; set; }
        public List<string> NodeHostnames { get; set; }
        public List<Disk> SharedDisks { get; set; }
    }
}
