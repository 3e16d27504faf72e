/*
 * Describes one GPU on a host: device and vendor names, PCI id, graphics type and vGPU mode. Its
 * memory size is held in kilobytes, not bytes.
 */
namespace GartaTro.vSphere.Client.DomainObjects;

public class Gpu
{
    public string? DeviceName
    {
        get;
        set;
    }

    public string? VendorName
    {
        get;
        set;
    }
        
    public string? PciId
    {
        get;
        set;
    }

    public string? GraphicsType
    {
        get;
        set;
    }

    public string? VgpuMode
    {
        get;
        set;
    }

    public long MemorySizeInKB
    {
        get;
        set;
    }
}
