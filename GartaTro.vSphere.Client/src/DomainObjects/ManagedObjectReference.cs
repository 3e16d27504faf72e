/*
 * A client-side reference to a server object, given as a type and value pair.
 */
namespace GartaTro.vSphere.Client.DomainObjects;

public class ManagedObjectReference
{
    public string? Type
    {
        get;
        set;
    }

    public string? Value
    {
        get;
        set;
    }
}
