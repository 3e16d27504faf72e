using GartaTro.Collector.Nutanix.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    /// <summary>
    /// Holds every collected resource response and writes them to timestamped JSON output in one of
    /// three layouts.
    /// </summary>
    [Serializable]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class NutanixResources
    {
        /// <summary>
        /// Filled once by the constructor; the getter has no setter, but the list itself stays
        /// mutable.
        /// </summary>
        public List<CollectorResponseBase> Resources { get; } = new List<CollectorResponseBase>();

        public NutanixResources(IEnumerable<CollectorResponseBase> collectorResponses)
        {
            // A null sequence is rejected here rather than failing later inside AddRange.
            Guard.ArgumentIsNotNull(collectorResponses, nameof(collectorResponses));
            Resources.AddRange(collectorResponses);
        }

        /// <summary>
        /// Kept out of the JSON because it is derived from the resources, not collected data.
        /// </summary>
        [JsonIgnore]
        public int TotalItems => Resources.Sum(pair => pair.TotalItems);

        /// <summary>
        /// Single throws when no resource of this type is present or when more than one is, so each
        /// response type must appear exactly once.
        /// </summary>
        public TResponse GetResponse<TResponse>()
            where TResponse : CollectorResponseBase
        {
            return Resources
                .Select(r => r)
                .OfType<TResponse>()
                .Single();
        }

        /// <summary>
        /// Writes a null subject as this whole object. The writer is always disposed, even when
        /// serialization throws, so callers hand over ownership and must not reuse it.
        /// </summary>
        private void WriteAsJson(object subject = null, TextWriter writer = null)
        {
            try
            {
                var settings = new JsonSerializer();
                using (var textWriter = new JsonTextWriter(writer))
                {
                    textWriter.Formatting = Newtonsoft.Json.Formatting.Indented;
                    settings.Serialize(textWriter, subject ?? this);
                }
            }
            finally
            {
                writer?.Dispose();
            }
        }

        /// <summary>
        /// Creates a single file with all the response per resource, this includes all the endpoints 
        /// it might get a little ugly to see and there might clash on resource due to the incompatible endpoint 
        /// resource response.
        /// </summary>
        /// <param name="folderPath">Allows you to overwrite the path</param>
        private void WriteAsJsonAllInOne(string folderPath = null)
        {
            // Each call takes a fresh timestamp, so the folder is built once and reused for every
            // file of this write.
            string folder = GetFolderName(folderPath);

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            
            // The timestamp is taken again here, so it can differ by a second from the folder
            // name.
            string fileName = string.Format("Nutanix-Resources-{0:yyyyMMddTHHmmss}.json", DateTime.Now);

            StreamWriter writer = File.CreateText(Path.Combine(folder, fileName));
            
            WriteAsJson(Resources, writer);
        }

        /// <summary>
        /// Single file for each endpoint, this will make the output cleaner. 
        /// This will allow to serialize only the objects without the resource wrapper.
        /// </summary>
        /// <param name="folderPath">Allows you to overwrite the path</param>
        private void WriteAsJsonSplitByResource(string folderPath = null)
        {
            string folder = GetFolderName(folderPath);

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            var usedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var resource in Resources)
            {
                // A later resource with the same type key gets a numbered suffix, so both files
                // are kept.
                string fileName = $"{resource.ResourceType.Key}.json";
                for (var i = 2; !usedNames.Add(fileName); i++)
                {
                    fileName = $"{resource.ResourceType.Key}-{i}.json";
                }

                StreamWriter writer = File.CreateText(Path.Combine(folder, fileName));

                WriteAsJson(resource, writer);
            }
        }

        /// <summary>
        /// This splits all resource response containers to a file each containing the individual endpoints.
        /// It will also remove the response wrappers
        /// </summary>
        /// <param name="folderPath">Allows you to overwrite the path</param>
        private void WriteAsJsonSplitByEndpoint(string folderPath)
        {
            string folder = GetFolderName(folderPath);

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            foreach (var resource in Resources)
            {
                // Fills EndpointsToSerialize; each resource's CollectEndpoints adds its keys
                // without checking what is already there.
                resource.CollectEndpoints();

                // Resource.Endpoints get serialized like this to a file
                foreach (var endpoint in resource.EndpointsToSerialize.Where(e => e.Value != null))
                {
                    string fileName = $"{resource.ResourceType.Key}-{endpoint.Key}.json";

                    StreamWriter writer = File.CreateText(Path.Combine(folder, fileName));

                    WriteAsJson(endpoint.Value, writer);
                }
            }
        }

        /// <summary>
        /// Builds the name of a new timestamped folder at any location. 
        /// </summary>
        /// <param name="folderPath">This will be used as the base path</param>
        private string GetFolderName(string folderPath = null)
        {
            // Null or empty falls back to the process working directory.
            string directoryPath = string.IsNullOrEmpty(folderPath) ? Directory.GetCurrentDirectory() : folderPath;

            // The name has second resolution, so two writes within the same second land in the
            // same folder.
            return Path.Combine(directoryPath, string.Format("Resources-{0:yyyyMMddTHHmmss}", DateTime.Now));
        }

        /// <summary>
        /// This writes out the files per resource, allow for the endpoints to be in a single file or each as a file
        /// </summary>
        /// <param name="jsonFormat">Controls how the files get serialized along with how many files and the complexity of the resource</param>
        /// <param name="folderPath">Specify a location that is not the default, this will build if not existing</param>
        public void WriteAsJson(JsonFormat jsonFormat, string folderPath = null)
        {
            // A value outside these three cases writes nothing and raises no error.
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
