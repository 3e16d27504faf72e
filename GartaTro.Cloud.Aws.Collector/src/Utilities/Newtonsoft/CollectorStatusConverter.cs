/*
 * Makes Json.NET write a ResourceGroupStatus as just its Status value instead of the whole object.
 * The converter writes only.
 */
using System;

using GartaTro.Cloud.Aws.Collector.Utilities.Status;

using Newtonsoft.Json;

namespace GartaTro.Cloud.Aws.Collector.Utilities.Newtonsoft
{
    public class CollectorStatusConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Matches only that exact type, not types derived from it.
            return objectType == typeof(ResourceGroupStatus);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Guard.ArgumentIsNotNull(writer, nameof(writer));
            Guard.ArgumentIsNotNull(value, nameof(value));
            Guard.ArgumentIsNotNull(serializer, nameof(serializer));

            var resourceGroupStatus = (ResourceGroupStatus)value;
            serializer.Serialize(writer, resourceGroupStatus.Status);
        }

        /// <summary>
        /// With CanRead false, Json.NET uses its default handling when reading, so the serializer
        /// never calls ReadJson.
        /// </summary>
        public override bool CanRead => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
