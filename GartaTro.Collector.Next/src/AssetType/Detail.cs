/*
 * Records one affected entity with the UTC time its Detail object was created.
 */
using System;
using Newtonsoft.Json;

namespace GartaTro.Collector.Next.AssetType
{
    public class Detail
    {
        /// <summary>
        /// Written to JSON as Detail rather than AffectedEntity.
        /// </summary>
        [JsonProperty(PropertyName = "Detail")]
        public string AffectedEntity { get; }

        public DateTime Timestamp { get; }

        public Detail(string affectedEntity)
        {
            AffectedEntity = affectedEntity;
            Timestamp = DateTime.UtcNow;
        }
    }
}
