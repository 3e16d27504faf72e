/*
 * Converts a JSON array of search results into a list of ProcessorPerformance objects.
 */
using GartaTro.SyvoVel.BusinessObjects;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace GartaTro.SyvoVel.Translators
{
    public interface IProcessorPerformanceTranslator
    {
        List<ProcessorPerformance> Translate(JArray searchResult);
    }
}
