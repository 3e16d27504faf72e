/*
 * Await a pending response and turn its body into objects with Json.NET, reading the body whatever
 * the status code.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading.Tasks;

namespace GartaTro.Collector.Nutanix.Utilities.Extensions
{
    [ExcludeFromCodeCoverage]
    public static class JsonExtensions
    {
        public static async Task<T> To<T>(this Task<HttpResponseMessage> @this)
        {
            var content = await (await @this).Content.ReadAsStringAsync();
            // A body that is the literal "null" yields default(T), which is null for a reference
            // type.
            return (content != null && !content.Equals("null")) ? JsonConvert.DeserializeObject<T>(content) : default;
        }

        public static async Task<List<Newtonsoft.Json.Linq.JObject>> ToJObjectList(this Task<HttpResponseMessage> @this)
        {
            var content = await (await @this).Content.ReadAsStringAsync();
            // The body must be a top-level JSON array whose elements each become a JObject; a
            // literal "null" body gives a null list, not an empty one.
            return (content == null || content.Equals("null")) ? null :
                JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JArray>(content).ToObject<List<Newtonsoft.Json.Linq.JObject>>();
        }
    }
}
