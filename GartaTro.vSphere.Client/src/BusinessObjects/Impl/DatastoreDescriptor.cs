/*
 * Names the Datastore type and its seven requested properties; each read allocates a fresh array.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public class DatastoreDescriptor : IManagedEntityDescriptor
    {
        public string Name => "Datastore";
        public string[] ChildPropertyNames => new string[] { "browser", "capability", "host", "info", "iormConfiguration", "summary", "vm" };
    }
}
