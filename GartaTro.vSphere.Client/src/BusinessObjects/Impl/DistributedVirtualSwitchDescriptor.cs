/*
 * Names the DistributedVirtualSwitch entity type and the properties to request for it. Each read
 * of ChildPropertyNames builds a new array, so changing one copy affects no other caller.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public class DistributedVirtualSwitchDescriptor : IManagedEntityDescriptor
    {
        public string Name => "DistributedVirtualSwitch";

        public string[] ChildPropertyNames => new[]
        {
            "capability",
            "config",
            "networkResourcePool",
            "portgroup",
            "runtime",
            "summary",
            "uuid",
        };
    }
}
