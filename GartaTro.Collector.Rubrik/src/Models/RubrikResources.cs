/*
 * Aggregates the collector responses and exports them to JSON in the current directory in one of
 * three layouts. The public WriteAsJson picks the layout: one timestamped file with everything,
 * one file per resource in a timestamped folder, or one file per endpoint after asking each
 * resource to register its endpoints. Every file goes through the private WriteAsJson, which
 * disposes the writer it is given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using GartaTro.Collector.Rubrik.Utilities;
using Newtonsoft.Json;

namespace GartaTro.Collector.Rubrik.Models
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class RubrikResources
    {
        public RubrikResources(IEnumerable<CollectorResponseBase> collectorResponses) 
        {
            Guard.ArgumentIsNotNull(collectorResponses, nameof(collectorResponses));

            this.Resources.AddRange(collectorResponses);
        }

        public List<CollectorResponseBase> Resources { get; } = new List<CollectorResponseBase>();

        [JsonIgnore]
        public int GetTotalItems => this.Resources.Sum(resources => resources.GetTotalItems());


        public TResponse GetResponse<TResponse>() where TResponse : CollectorResponseBase
        {
            // Single throws when no response of that type, or more than one, is present; OfType
            // also matches subclasses of the requested type.
            return this.Resources.Select(r => r).OfType<TResponse>().Single();
        }

        private void WriteAsJson(object subject = null, TextWriter writer = null)
        {
            JsonSerializer serializer = new JsonSerializer();
            
            try
            {
                // With no writer given, a file named rubrik-resources- plus the local time in
                // yyyyMMddTHHmmss form is created, so a second call within the same second
                // overwrites it.
                writer = writer ??
                         File.CreateText(string.Format("rubrik-resources-{0:yyyyMMddTHHmmss}.json", DateTime.Now));
                using (JsonTextWriter jsonWriter = new JsonTextWriter(writer))
                {
                    jsonWriter.Formatting = Formatting.Indented;
                    serializer.Serialize(jsonWriter, subject ?? this);
                }
            }
            finally
            {
                // The writer is disposed here even when serialization throws, so callers hand
                // ownership of it to this method.
                writer?.Dispose();
            }
        }

        private void WriteAsJsonSplitByResource()
        {
            var folderName = this.GetFolderName();
            // CreateDirectory does nothing if the folder already exists, so two exports in the
            // same second share one folder.
            Directory.CreateDirectory(folderName);

            foreach (var resource in Resources)
            {
                var fileName = resource.ResourceType.Key + ".json";
                var writer = File.CreateText(Path.Combine(folderName, fileName));
                this.WriteAsJson(resource, writer);
            }
        }

        private string GetFolderName()
        {
            return Path.Combine(Directory.GetCurrentDirectory(),
                string.Format("Resources-{0:yyyyMMddTHHmmss}", DateTime.Now));
        }

        private void WriteAsJsonSplitByEndpoint()
        {
            var folderName = this.GetFolderName();
            Directory.CreateDirectory(folderName);

            foreach (var resource in Resources)
            {
                // Endpoints must be registered before they can be enumerated below; the
                // by-resource layout skips this step.
                resource.CollectEndpoints();

                foreach (var endpoint in resource.EndpointsToSerialize)
                {
                    var fileName = resource.ResourceType.Key + "-" + endpoint.Key + ".json";
                    var writer = File.CreateText(Path.Combine(folderName, fileName));
                    this.WriteAsJson(endpoint.Value, writer);
                }
            }
        }

        public void WriteAsJson(JsonFormat jsonFormat)
        {
            // A value outside the three cases writes nothing.
            switch (jsonFormat)
            {
                case JsonFormat.AllInOne:
                     WriteAsJson();
                     break;
                case JsonFormat.ByResource:
                    WriteAsJsonSplitByResource();
                    break;
                case JsonFormat.ByEndpoint:
                    this.WriteAsJsonSplitByEndpoint();
                    break;
            }
        }

        public enum JsonFormat
        {
            AllInOne,
            ByResource,
            ByEndpoint
        }
    }
}
