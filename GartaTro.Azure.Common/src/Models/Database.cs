/*
 * Maps one database; every field except Id, Name and Kind comes from a JsonProperty name, and
 * ElasticPoolName can tie it to an ElasticPool by name.
 */
using Newtonsoft.Json;

namespace GartaTro.Azure.Common.Models
{
    public class Database
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Kind { get; set; }
        
        [JsonProperty(PropertyName = "properties.databaseId")]
        public string DatabaseId { get; set; }
        
        /// <summary>
        /// A long, not long?, so a missing key leaves 0 and an explicit null makes Newtonsoft throw
        /// during deserialization.
        /// </summary>
        [JsonProperty(PropertyName = "properties.maxSizeBytes")]
        public long maxSizeBytes { get; set; }
        
        [JsonProperty(PropertyName = "properties.status")]
        public string Status { get; set; }
        
        [JsonProperty(PropertyName = "properties.defaultSecondaryLocation")]
        public string DefaultSecondaryLocation { get; set; }
        
        [JsonProperty(PropertyName = "properties.edition")]
        public string Edition { get; set; }
        
        [JsonProperty(PropertyName = "properties.serviceLevelObjective")]
        public string ServiceLevelObjective { get; set; }
        
        [JsonProperty(PropertyName = "properties.elasticPoolName")]
        public string ElasticPoolName { get; set; }
    }
}
