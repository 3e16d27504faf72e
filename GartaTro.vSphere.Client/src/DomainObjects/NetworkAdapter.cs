/*
 * Describes a physical network adapter: its name, link speed in megabits per second, vendor and
 * device name.
 */
namespace GartaTro.vSphere.Client.DomainObjects;

public class NetworkAdapter
{
    public string? Name
    {
        get;
        set;
    }

    public int SpeedMbps
    {
        get;
        set;
    }

    public string? Vendor
    {
        get;
        set;
    }

    public string? DeviceName
    {
        get;
        set;
    }
}
