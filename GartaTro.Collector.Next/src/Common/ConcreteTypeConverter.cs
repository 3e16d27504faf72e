/*
 * A Json.NET converter that answers any request to read a type by creating TConcrete, so a member
 * declared as an interface can be read from JSON.
 */
using System;
using Newtonsoft.Json;

namespace GartaTro.Collector.Next.Common
{
  public class ConcreteTypeConverter<TConcrete> : JsonConverter
  {
    public override bool CanConvert(Type objectType)
    {
      //assume we can convert to anything for now
      return true;
    }

    /// <summary>
    /// The requested objectType is ignored, so TConcrete must be assignable to that declared type.
    /// </summary>
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
      //explicitly specify the concrete type we want to create
      return serializer.Deserialize<TConcrete>(reader);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      //use the default serialization - it works fine
      serializer.Serialize(writer, value);
    }
  }
}
