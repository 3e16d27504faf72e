/*
 * A Json.NET converter that deserializes whatever it is attached to as TConcrete, so an abstract
 * or interface member can be read into one concrete class, while writing uses the serializer's
 * default output.
 */
using Newtonsoft.Json;
using System;

namespace GartaTro.Collector.Next.Common
{
    public class ConcreteTypeConverter<TConcrete> : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Accepts every type, so it converts whatever member or type it is attached to.
            return true;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return serializer.Deserialize<TConcrete>(reader);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
