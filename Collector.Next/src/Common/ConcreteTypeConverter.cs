/*
 * Json.NET converter that reads any target type by deserializing TConcrete, so an interface or
 * abstract member can be filled with one concrete class; writing uses default serialization.
 */
using Newtonsoft.Json;

namespace Collector.Next.Common
{
	public class ConcreteTypeConverter<TConcrete> : JsonConverter
	{
		public override bool CanConvert(System.Type objectType)
		{
			return true;
		}

		public override object ReadJson(JsonReader reader, System.Type objectType,
			object existingValue, JsonSerializer serializer)
		{
			return serializer.Deserialize<TConcrete>(reader);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			serializer.Serialize(writer, value);
		}
	}
}
