/*
 * Exposes virtual machine records as raw JSON objects, split into AHV and ESXi lists.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace GartaTro.Collector.Nutanix.Interfaces
{
    public interface IVirtualMachinesDataProvider
    {
        List<JObject> AhvVirtualMachines { get; }
        List<JObject> EsxiVirtualMachines { get; }
    }
}
