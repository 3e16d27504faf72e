/*
 * Reads JSON files with File.ReadAllText and deserializes each one into TData with Json.NET.
 * Despite the Task return types, reading and parsing run synchronously on the caller's thread, one
 * file after another. The results keep the order of the input list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace SeltaRio.Utility
{
    public static class JsonParser
    {
        public static async Task<List<TData>> ParseFiles<TData>(List<string> jsonFileNames)
        {
            List<TData> listResults = new List<TData>();

            foreach (string jsonFileName in jsonFileNames)
            {
                TData data = await ParseFile<TData>(jsonFileName);
                listResults.Add(data);
            }

            return await Task.FromResult(listResults);
        }

        public static async Task<TData> ParseFile<TData>(string jsonFileName)
        {
            return await Task.FromResult(JsonConvert.DeserializeObject<TData>(File.ReadAllText(jsonFileName)));
        }
    }
}
