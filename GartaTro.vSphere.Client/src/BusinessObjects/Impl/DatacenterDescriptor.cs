/*
 * Names the Datacenter type and the seven properties requested when datacenters are read, most of
 * them folders and lists.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public class DatacenterDescriptor : IManagedEntityDescriptor
    {
        public string Name => "Datacenter";
        public string[] ChildPropertyNames => new string[] { "configuration", "datastore", "datastoreFolder", "hostFolder", "network", "networkFolder", "vmFolder" };
    }
}
