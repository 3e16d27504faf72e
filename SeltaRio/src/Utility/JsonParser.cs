/*
 * Deserializes JSON files with Newtonsoft.Json into TData; reading and parsing run synchronously
 * on the calling thread, and the results come back as already finished tasks, one entry per file
 * in input order.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SeltaRio.Utility
{
    public static class JsonParser
    {
        public static async Task<List<TData>> ParseFiles<TData>(List<string> jsonFileNames)
        {
            var listResults = new List<TData>();
            foreach (var jsonFileName in jsonFileNames)
            {
                var tData = await ParseFile<TData>(jsonFileName);
                listResults.Add(tData);
            }
            return await Task.FromResult(listResults);
        }

        public static async Task<TData> ParseFile<TData>(string jsonFileName)
        {
            // A missing file or invalid JSON throws here, and ParseFiles then stops without
            // returning any of the earlier results.
            return await Task.FromResult(JsonConvert.DeserializeObject<TData>(File.ReadAllText(jsonFileName)));
        }
    }
}
