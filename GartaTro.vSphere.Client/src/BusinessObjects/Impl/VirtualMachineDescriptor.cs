/*
 * Describes the VirtualMachine entity type and the properties to request. These cover
 * configuration, guest and heartbeat state, disk layout, snapshots, storage, runtime and resource
 * settings, and links to datastores, networks, the resource pool and the parent vApp.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public class VirtualMachineDescriptor : IManagedEntityDescriptor
    {
        public string Name => "VirtualMachine";

        public string[] ChildPropertyNames => new[]
        {
            "capability",
            "config",
            "datastore",
            "environmentBrowser",
            "guest",
            "guestHeartbeatStatus",
            "layout",
            "layoutEx",
            "network",
            "parentVApp",
            "resourceConfig",
            "resourcePool",
            "rootSnapshot",
            "runtime",
            "snapshot",
            "storage",
            "summary",
        };
    }
}
