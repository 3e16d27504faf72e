/*
 * Base for every collector response. A subclass fills EndpointsToSerialize with named sections in
 * CollectEndpoints and reports its item count through GetTotalItems. WriteJson turns each section
 * into its own indented JSON file, and the resource type fixed at construction supplies the file
 * name prefix.
 */
using GartaTro.Collector.Rubrik.Utilities;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace GartaTro.Collector.Rubrik.Models
{
    public abstract class CollectorResponseBase
    {
        protected CollectorResponseBase(ResourceType resourceType)
        {
            Guard.ArgumentIsNotNull(resourceType, nameof(resourceType));
            ResourceType = resourceType;
        }

        [JsonIgnore]
        public ResourceType ResourceType { get; }

        /// <summary>
        /// Marked JsonIgnore, as ResourceType is, so neither appears if the response object itself
        /// is serialized with Json.NET.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, object> EndpointsToSerialize { get; set; } = new Dictionary<string, object>();

        public abstract int GetTotalItems();

        public abstract void CollectEndpoints();

        /// <summary>
        /// The folder is created if missing. Every file written serializes its own section's value.
        /// </summary>
        public void WriteJson(string folderName)
        {
            // The dictionary is filled through Dictionary.Add, which throws on a repeated key, so
            // WriteJson can run only once per instance.
            CollectEndpoints();

            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }

            foreach (var endpoint in EndpointsToSerialize)
            {
                // With resource key K and section ClusterFIPS the file is K-ClusterFIPS.json.
                // File.CreateText replaces any file already at that path.
                var listName = ResourceType.Key + "-" + endpoint.Key + ".json";
                var pathToWrite = Path.Combine(folderName, listName);
                SerializeAndWriteJson(pathToWrite, endpoint.Value);
            }
        }

        private void SerializeAndWriteJson(string filePath, object value)
        {
            JsonSerializer serializer = new JsonSerializer();
            using (StreamWriter sw = File.CreateText(filePath))
            using (JsonTextWriter writer = new JsonTextWriter(sw))
            {
                // The writer is disposed at the end of the using block, which flushes the indented
                // text to disk.
                writer.Formatting = Formatting.Indented;
                serializer.Serialize(writer, value);
            }
        }
    }
}
