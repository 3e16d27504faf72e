/*
 * Awaits a pending HTTP response and reads its body as text. A body that is the JSON literal null
 * yields default or null; anything else is parsed with Newtonsoft.Json.
 */
namespace GartaTro.Collector.Nutanix.Utilities.Extensions;

using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

[ExcludeFromCodeCoverage]
public static class JsonExtensions
{
    public static async Task<T?> To<T>(this Task<HttpResponseMessage> @this)
    {
        var payload = await (await @this).Content.ReadAsStringAsync();
        
        return payload is null or "null" ? default : JsonConvert.DeserializeObject<T>(payload);
    }
    
    public static async Task<List<JObject>?> ToJObjectList(this Task<HttpResponseMessage> @this)
    {
        var payload = await (await @this).Content.ReadAsStringAsync();
        
        // The body must be a top-level JSON array; an object body fails during parsing.
        return payload is null or "null" ? null : JsonConvert.DeserializeObject<JArray>(payload)!.ToObject<List<JObject>>();
    }
}
