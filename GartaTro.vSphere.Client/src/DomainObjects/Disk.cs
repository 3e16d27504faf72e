/*
 * Represents one virtual disk by integer key, capacity and used space in bytes, and an optional
 * instance id.
 */
namespace GartaTro.vSphere.Client.DomainObjects;

public class Disk
{
    public int Key
    {
        get;
        set;
    }

    public long CapacityBytes
    {
        get;
        set;
    }

    public long UsedBytes
    {
        get;
        set;
    }

    public string? VirtualDiskInstanceId
    {
        get;
        set;
    }
}
