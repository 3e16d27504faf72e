/*
 * Reports one disk as seen inside a guest: its path, plus total capacity and free space in bytes.
 */
namespace GartaTro.vSphere.Client.DomainObjects;

public class GuestDisk
{
    public string? Path
    {
        get;
        set;
    }

    public long CapacityBytes
    {
        get;
        set;
    }

    public long FreeSpaceBytes
    {
        get;
        set;
    }
}
