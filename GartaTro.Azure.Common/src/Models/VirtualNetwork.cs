/*
 * Virtual network with its subnets, read from the properties.subnets key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GartaTro.Azure.Common.Models
{
    public class VirtualNetwork
    {
        public string Id { get; set; }
        public string Name { get; set; }

        [JsonProperty(PropertyName = "properties.subnets")]
        public IList<Subnet> Subnets { get; set; }
    }
}
