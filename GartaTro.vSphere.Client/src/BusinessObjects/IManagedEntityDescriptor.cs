/*
 * Pairs an entity type name with the property names to request for it.
 */
namespace GartaTro.vSphere.Client.BusinessObjects
{
    public interface IManagedEntityDescriptor
    {
        string Name { get; }
        string[] ChildPropertyNames { get; }
    }
}
