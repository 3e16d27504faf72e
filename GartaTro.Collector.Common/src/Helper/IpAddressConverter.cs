/*
 * Reads and writes an IPAddress as its plain text form, as SecureStringConverter does for secrets;
 * the JSON settings of the session and orchestrator use it.
 */
using System;
using System.Net;
using Newtonsoft.Json;

namespace GartaTro.Collector.Common.Helper;

/// <summary>
/// Serializes an IPAddress as its text ("10.0.0.1", "::1") and parses it back; a JSON null stays null.
/// </summary>
public class IpAddressConverter : JsonConverter<IPAddress>
{
    public override void WriteJson(JsonWriter writer, IPAddress? value, JsonSerializer serializer)
    {
        writer.WriteValue(value?.ToString());
    }

    public override IPAddress ReadJson(JsonReader reader, Type objectType, IPAddress existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        var value = (string)reader.Value;
        return string.IsNullOrWhiteSpace(value) ? null : IPAddress.Parse(value);
    }
}
