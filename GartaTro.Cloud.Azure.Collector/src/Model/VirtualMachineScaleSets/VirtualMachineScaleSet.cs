using System.Collections.Generic;
using Microsoft.Azure.Management.Compute.Fluent.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GartaTro.Cloud.Azure.Collector.Model.VirtualMachineScaleSets
{
    /// <summary>
    /// A scale set with the machines it runs: written as the scale set's own fields with
    /// VirtualMachines beside them.
    /// </summary>
    public class VirtualMachineScaleSet
    {
        public VirtualMachineScaleSet(VirtualMachineScaleSetInner scaleSet)
        {
            ScaleSet = scaleSet;
        }

        [JsonIgnore]
        public VirtualMachineScaleSetInner ScaleSet { get; }

        [JsonExtensionData]
        private IDictionary<string, JToken> ScaleSetFields => JObject.FromObject(ScaleSet);

        public List<VirtualMachineScaleSetVMInner> VirtualMachines { get; } = new List<VirtualMachineScaleSetVMInner>();
    }
}
