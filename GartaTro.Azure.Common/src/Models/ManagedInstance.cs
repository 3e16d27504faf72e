/*
 * Maps a SQL managed instance; SubnetId and InstancePoolId are plain ID strings rather than nested
 * objects.
 */
using Newtonsoft.Json;

namespace GartaTro.Azure.Common.Models
{
    public class ManagedInstance
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Location { get; set; }
        public SKU Sku { get; set; }
        
        [JsonProperty(PropertyName = "properties.state")]
        public string State { get; set; }
        
        /// <summary>
        /// VCores and StorageGB are non-nullable long, so a missing key leaves 0 and an explicit
        /// null makes Newtonsoft throw.
        /// </summary>
        [JsonProperty(PropertyName = "properties.vCores")]
        public long VCores { get; set; }
        
        [JsonProperty(PropertyName = "properties.storageSizeInGB")]
        public long StorageGB { get; set; }
        
        [JsonProperty(PropertyName = "properties.subnetId")]
        public string SubnetId { get; set; }
        
        [JsonProperty(PropertyName = "properties.instancePoolId")]
        public string InstancePoolId { get; set; }
    }
}
