/*
 * Aggregates collected resource responses and writes them as indented JSON in one of three layouts
 * chosen by the public WriteAsJson: one file for everything, one file per resource, or one file
 * per endpoint. Each layout builds a fresh timestamped folder, then passes a new file writer to
 * the private WriteAsJson, which serializes and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using GartaTro.Collector.Nutanix.Utilities;
using Newtonsoft.Json;

namespace GartaTro.Collector.Nutanix.Models
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class NutanixResources
    {
        public List<CollectorResponseBase> Resources { get; } = new List<CollectorResponseBase>();

        public NutanixResources(IEnumerable<CollectorResponseBase> collectorResponses)
        {
            Guard.ArgumentIsNotNull(collectorResponses, nameof(collectorResponses));
            Resources.AddRange(collectorResponses);
        }

        [JsonIgnore]
        public int TotalItems => Resources.Sum(pair => pair.TotalItems);

        /// <summary>
        /// OfType also matches subclasses, and Single throws when the list holds no matching
        /// response or more than one.
        /// </summary>
        public TResponse GetResponse<TResponse>() where TResponse : CollectorResponseBase
        {
            return Resources.Select(r => r).OfType<TResponse>().Single();
        }

        /// <summary>
        /// Serializes subject, or this aggregate when subject is null, through an indented
        /// JsonTextWriter; the finally block disposes writer even when serialization throws.
        /// </summary>
        private void WriteAsJson(object subject = null, TextWriter writer = null)
        {
            try
            {
                var serializer = new JsonSerializer();
                using (var jsonWriter = new JsonTextWriter(writer) { Formatting = Formatting.Indented })
                {
                    serializer.Serialize(jsonWriter, subject ?? this);
                }
            }
            finally
            {
                writer?.Dispose();
            }
        }

        private void WriteAsJsonAllInOne(string folderPath = null)
        {
            var folderName = GetFolderName(folderPath);
            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }

            var fileName = $"Nutanix-Resources-{DateTime.Now:yyyyMMddTHHmmss}.json";
            var writer = File.CreateText(Path.Combine(folderName, fileName));
            // The Resources list itself is serialized, so the file's root is a JSON array with one
            // object per response.
            WriteAsJson(Resources, writer);
        }

        private void WriteAsJsonSplitByResource(string folderPath = null)
        {
            var folderName = GetFolderName(folderPath);
            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }
            var usedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var resource in Resources)
            {
                // Named by resource type key; a later response sharing a type, such as
                // HostsResponse and HostsListResponseV4, gets a numbered suffix so both are kept.
                var fileName = $"{resource.ResourceType.Key}.json";
                for (var i = 2; !usedNames.Add(fileName); i++)
                {
                    fileName = $"{resource.ResourceType.Key}-{i}.json";
                }
                var writer = File.CreateText(Path.Combine(folderName, fileName));
                WriteAsJson(resource, writer);
            }
        }

        private void WriteAsJsonSplitByEndpoint(string folderPath)
        {
            var folderName = GetFolderName(folderPath);
            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }
            foreach (var resource in Resources)
            {
                // Must run first, because the models fill EndpointsToSerialize inside
                // CollectEndpoints.
                resource.CollectEndpoints();
                foreach (var endpoint in resource.EndpointsToSerialize.Where(e => e.Value != null))
                {
                    var fileName = $"{resource.ResourceType.Key}-{endpoint.Key}.json";
                    var writer = File.CreateText(Path.Combine(folderName, fileName));
                    WriteAsJson(endpoint.Value, writer);
                }
            }
        }

        /// <summary>
        /// Reads the clock on each call, naming the folder Resources- plus local time as
        /// yyyyMMddTHHmmss; a null or empty path falls back to the current directory.
        /// </summary>
        private string GetFolderName(string folderPath = null) => Path.Combine(
            string.IsNullOrEmpty(folderPath) ? Directory.GetCurrentDirectory() : folderPath,
            $"Resources-{DateTime.Now:yyyyMMddTHHmmss}"
        );

        public void WriteAsJson(JsonFormat jsonFormat, string folderPath = null)
        {
            // Values outside the three cases write nothing.
            switch (jsonFormat)
            {
                case JsonFormat.AllInOne:
                    WriteAsJsonAllInOne(folderPath);
                    break;
                case JsonFormat.ByResource:
                    WriteAsJsonSplitByResource(folderPath);
                    break;
                case JsonFormat.ByEndpoint:
                    WriteAsJsonSplitByEndpoint(folderPath);
                    break;
            }
        }
    }
}
