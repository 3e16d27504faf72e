/*
 * Holds a vSAN performance result for one entity reference id, with the sample info and each
 * series kept as text.
 */
namespace GartaTro.vSphere.Client.DomainObjects;

public class VsanPerfEntityMetricCsv
{
    public string? EntityReferenceId
    {
        get;
        set;
    }

    public string? SampleInfo
    {
        get;
        set;
    }

    public VsanPerfEntityMetricSeriesCsv[]? Values
    {
        get;
        set;
    }
}
