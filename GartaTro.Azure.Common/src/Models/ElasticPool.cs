/*
 * Maps one elastic pool; every numeric field is long?, so a pool missing DTU or storage figures
 * keeps null instead of a misleading 0.
 */
using Newtonsoft.Json;

namespace GartaTro.Azure.Common.Models
{
    public class ElasticPool
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Location { get; set; }
        
        [JsonProperty(PropertyName = "properties.state")]
        public string State { get; set; }

        [JsonProperty(PropertyName = "properties.edition")]
        public string Edition { get; set; }

        [JsonProperty(PropertyName = "properties.dtu")]
        public long? Dtu { get; set; }

        [JsonProperty(PropertyName = "properties.databaseDtuMax")]
        public long? MaxDtu { get; set; }

        [JsonProperty(PropertyName = "properties.databaseDtuMin")]
        public long? MinDtu { get; set; }

        /// <summary>
        /// Storage is in megabytes, as the key name says; 512000 MB is 500 GB.
        /// </summary>
        [JsonProperty(PropertyName = "properties.storageMB")]
        public long? StorageMB { get; set; }
    }
}
