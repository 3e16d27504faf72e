/*
 * Pairs a series label with its values, held as a single string.
 */
namespace GartaTro.vSphere.Client.DomainObjects;

public class VsanPerfEntityMetricSeriesCsv
{
    public string? Label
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
