/*
 * Describes the ResourcePool entity type and the properties to request, including its
 * configuration, owner, runtime state, child pools and virtual machines.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public class ResourcePoolDescriptor : IManagedEntityDescriptor
    {
        public string Name => "ResourcePool";

        public string[] ChildPropertyNames => new[]
        {
            "childConfiguration",
            "config",
            "namespace",
            "owner",
            "resourcePool",
            "runtime",
            "summary",
            "vm",
        };
    }
}
