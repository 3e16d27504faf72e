/*
 * Describes a host's processor: a text description, counts of cores, threads and packages, and the
 * clock rate in hertz as a long.
 */
namespace GartaTro.vSphere.Client.DomainObjects;

public class CpuInfo
{
    public string? Description
    {
        get;
        set;
    }

    public int Cores
    {
        get;
        set;
    }

    public int Threads
    {
        get;
        set;
    }

    public int Packages
    {
        get;
        set;
    }

    public long Hz
    {
        get;
        set;
    }
}
