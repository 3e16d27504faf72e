using System.Collections.Generic;
using System.Linq;
using GartaTro.Cloud.Azure.Collector.Utilities;
using Newtonsoft.Json;

namespace GartaTro.Cloud.Azure.Collector.Model
{
    /// <summary>
    /// The inventory of a subscription: Status[kind][region] is the outcome of collecting that
    /// kind ("Success"/"Error"), Resources[kind] what was collected.
    /// </summary>
    public class AzureResources
    {
        public AzureResources(Config config, IEnumerable<CollectorResponseBase> responses)
        {
            Guard.ArgumentIsNotNull(config, nameof(config));
            Guard.ArgumentIsNotNull(responses, nameof(responses));

            foreach (var response in responses)
            {
                // Resource Manager lists a kind for the whole subscription at once, so its one
                // outcome holds for every region.
                Status[response.ResourceGroup.Key] = config.AllRegions.Distinct().ToDictionary(region => region, region => response.Status.ToString());
                Resources[response.ResourceGroup.Key] = response.Content;
                TotalItems += response.TotalItems;
            }
        }

        public Dictionary<string, Dictionary<string, string>> Status { get; } = new Dictionary<string, Dictionary<string, string>>();

        public Dictionary<string, object> Resources { get; } = new Dictionary<string, object>();

        [JsonIgnore]
        public int TotalItems { get; }
    }
}
