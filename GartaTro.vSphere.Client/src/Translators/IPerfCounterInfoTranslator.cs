/*
 * Converts a performance counter description into a PerfCounterInfo record.
 */
namespace GartaTro.vSphere.Client.Translators
{
    public interface IPerfCounterInfoTranslator
    {
        DomainObjects.PerfCounterInfo Translate(Proxy.PerfCounterInfo proxyPerfCounterInfo);
    }
}
