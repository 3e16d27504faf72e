/*
 * Describes the Network entity type and the properties to request: its name, its summary, and the
 * linked hosts and virtual machines.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public class NetworkDescriptor : IManagedEntityDescriptor
    {
        public string Name => "Network";

        public string[] ChildPropertyNames => new[]
        {
            "host",
            "name",
            "summary",
            "vm",
        };
    }
}
