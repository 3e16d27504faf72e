/*
 * Holds one array entry read from JSON, with each property bound by Newtonsoft.Json to the key
 * named in its attribute; absent keys leave null.
 */
using Newtonsoft.Json;

namespace GartaTro.AssetType.Compellent.Config
{
    public class CompellentArray
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("scSerialNumber")]
        public string ScSerialNumber { get; set; }

        [JsonProperty("instanceId")]
        public string InstanceId { get; set; }

        [JsonProperty("hostOrIpAddress")]
        public string HostOrIpAddress { get; set; }
    }
}
