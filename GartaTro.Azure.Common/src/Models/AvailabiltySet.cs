/*
 * Maps an availability set from JSON; both domain counts are nullable, so a missing key leaves
 * them null rather than 0.
 */
using Newtonsoft.Json;

namespace GartaTro.Azure.Common.Models
{
    public class AvailabiltySet
    {
        public string Id { get; set; }

        public string Name { get; set; }

        [JsonProperty(PropertyName = "properties.platformUpdateDomainCount")]
        public int? UpdateDomainCount { get; set; }

        [JsonProperty(PropertyName = "properties.platformFaultDomainCount")]
        public int? FaultDomainCount { get; set; }
    }
}
