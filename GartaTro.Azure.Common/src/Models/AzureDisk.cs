/*
 * Maps one managed disk: top-level keys bind by property name, the rest by JsonProperty names, and
 * every numeric field is nullable, so absent values stay null.
 */
using Newtonsoft.Json;

namespace GartaTro.Azure.Common.Models
{
    public class AzureDisk
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Location { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Byte counts need long: 1 TiB is 1,099,511,627,776 bytes, far past int's 2,147,483,647.
        /// </summary>
        [JsonProperty(PropertyName = "properties.diskSizeBytes")]
        public long? Size { get; set; }

        [JsonProperty(PropertyName = "properties.diskIOPSReadWrite")]
        public long? IopsReadWrite { get; set; }

        [JsonProperty(PropertyName = "properties.diskMBpsReadWrite")]
        public int? Throughput { get; set; }
        
        public SKU Sku { get; set; }

        [JsonProperty(PropertyName = "properties.tier")]
        public string Tier { get; set; }

        [JsonProperty(PropertyName = "properties.diskState")]
        public string State { get; set; }

        [JsonProperty(PropertyName = "properties.encryption")]
        public Encryption Encryption { get; set; }
    }
}
