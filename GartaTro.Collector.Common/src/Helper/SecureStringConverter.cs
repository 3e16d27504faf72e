using System;
using System.Runtime.InteropServices;
using System.Security;
using Newtonsoft.Json;

namespace GartaTro.Collector.Common.Helper;

/// <summary>
/// Serializes a SecureString as plain JSON text and reads it back into a read-only SecureString.
/// </summary>
public class SecureStringConverter : JsonConverter<SecureString>
{
    public override void WriteJson(JsonWriter writer, SecureString? value, JsonSerializer serializer)
    {
        var ptr = Marshal.SecureStringToBSTR(value);
        writer.WriteValue(Marshal.PtrToStringBSTR(ptr));
        // Zeroes the unmanaged copy; the managed string passed to the writer stays in memory.
        Marshal.ZeroFreeBSTR(ptr);
    }

    public override SecureString ReadJson(JsonReader reader, Type objectType, SecureString existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        var value = (string)reader.Value;
        var secureString = new SecureString();
        // A JSON null becomes an empty read-only SecureString, not null.
        if (value != null)
        {
            foreach (var c in value)
            {
                secureString.AppendChar(c);
            }
        }
        secureString.MakeReadOnly();
        return secureString;
    }
}
