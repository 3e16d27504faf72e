/*
 * Reads HTTP response bodies as text and turns them into Json.NET objects. The result is a single
 * JObject, a list of JObjects, or a PaginationResponse built from one page or merged from the
 * pages that RubrikConnector.GetWithPaginationAsync returns. Each method reads the content itself,
 * so the response passed in must still have readable content.
 */
using GartaTro.Collector.Rubrik.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace GartaTro.Collector.Rubrik.Utilities
{
    /// <summary>
    /// Parses response bodies with Json.NET. A body of JSON null gives a null result (an empty page
    /// for a single paginated response) instead of an exception.
    /// </summary>
    public static class HttpResponseMessageExtensions
    {
        public static async Task<JObject> ToJObject(this HttpResponseMessage @this)
        {
            var jsonString = await @this.Content.ReadAsStringAsync();
            if (jsonString == null || jsonString.Equals("null"))
            {
                return null;
            }
            // A body that is a JSON array or a scalar fails this cast with InvalidCastException.
            return (JObject)JsonConvert.DeserializeObject(jsonString);
        }

        public static async Task<List<JObject>> ToJObjectList(this HttpResponseMessage @this)
        {
            var jsonString = await @this.Content.ReadAsStringAsync();
            if (jsonString == null || jsonString.Equals("null"))
            {
                return null;
            }
            // The body must be a JSON array whose elements are all objects.
            var jarray = JsonConvert.DeserializeObject<JArray>(jsonString);
            return jarray.ToObject<List<JObject>>();
        }

        public static async Task<PaginationResponse> ToPaginatedResponse(this HttpResponseMessage @this)
        {
            var commonData = new PaginationResponse();
            var jsonString = await @this.Content.ReadAsStringAsync();
            var data = JsonConvert.DeserializeObject<PaginationResponse>(jsonString);
            if (data == null)
            {
                return commonData;
            }
            
            // The values are copied into a fresh instance, so the result holds its own lists.
            commonData.Data.AddRange(data.Data);
            commonData.JobMonitoringInfoList.AddRange(data.JobMonitoringInfoList);
            commonData.Total += data.Total;

            return commonData;
        }

        public static async Task<PaginationResponse> ToPaginatedResponse(this List<HttpResponseMessage> @this)
        {
            var paginationResponse = new PaginationResponse();

            // Only Data and Total are merged here, and JobMonitoringInfoList stays empty, unlike
            // the single-response overload. For pages of 100 and 40 records, Data ends with 140
            // entries.
            foreach (var response in @this)
            {
                var jsonString = await response.Content.ReadAsStringAsync();
                var data = JsonConvert.DeserializeObject<PaginationResponse>(jsonString);

                paginationResponse.Data.AddRange(data.Data);
                paginationResponse.Total += data.Total;
            }
            return paginationResponse;
        }

    }
}
