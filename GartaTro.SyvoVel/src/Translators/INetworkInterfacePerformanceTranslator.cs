/*
 * Converts a JSON array of search results into a list of NetworkInterfacePerformance objects.
 */
using GartaTro.SyvoVel.BusinessObjects;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace GartaTro.SyvoVel.Translators
{
    public interface INetworkInterfacePerformanceTranslator
    {
        List<NetworkInterfacePerformance> Translate(JArray searchResult);
    }
}
