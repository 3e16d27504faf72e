/*
 * Carries only a provider's refresh rate, as an integer.
 */
namespace GartaTro.vSphere.Client.DomainObjects;

public class PerfProviderSummary
{
    public int RefreshRate
    {
        get;
        set;
    }
}
