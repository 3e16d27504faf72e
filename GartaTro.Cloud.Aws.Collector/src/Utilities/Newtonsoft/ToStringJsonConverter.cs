/*
 * Json.NET converter that writes any object as the JSON string of its ToString result, and
 * supports writing only.
 */
using System;
using Newtonsoft.Json;

namespace GartaTro.Cloud.Aws.Collector.Utilities.Newtonsoft
{
    public class ToStringJsonConverter : JsonConverter
    {
        /// <summary>
        /// Accepts every type, so which types it handles is decided wherever it is attached.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Guard.ArgumentIsNotNull(writer, nameof(writer));
            // A null value throws rather than being written as JSON null.
            Guard.ArgumentIsNotNull(value, nameof(value));

            writer.WriteValue(value.ToString());
        }

        /// <summary>
        /// With CanRead false, Json.NET does not call ReadJson when deserializing.
        /// </summary>
        public override bool CanRead => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
