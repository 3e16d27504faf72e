/*
 * Reads a JSON query result either into a full MemoryPerformance or into only the free physical
 * memory figure as a long.
 */
using GartaTro.SyvoVel.BusinessObjects;
using Newtonsoft.Json.Linq;

namespace GartaTro.SyvoVel.Translators
{
    public interface IMemoryPerformanceTranslator
    {
        MemoryPerformance Translate(JArray queryResult);
        long TranslateFreePhysicalMemoryKb(JArray queryResult);
    }
}
