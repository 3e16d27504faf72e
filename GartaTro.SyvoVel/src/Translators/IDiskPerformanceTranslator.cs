/*
 * Turns a JSON array of query results into a list of DiskPerformance objects.
 */
using GartaTro.SyvoVel.BusinessObjects;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace GartaTro.SyvoVel.Translators
{
    public interface IDiskPerformanceTranslator
    {
        List<DiskPerformance> Translate(JArray queryResult);
    }
}
