/*
 * Converts a performance sample set into a PerfEntityMetric record.
 */
namespace GartaTro.vSphere.Client.Translators
{
    public interface IPerfEntityMetricTranslator
    {
        DomainObjects.PerfEntityMetric Translate(Proxy.PerfEntityMetric proxyMetric);
    }
}
