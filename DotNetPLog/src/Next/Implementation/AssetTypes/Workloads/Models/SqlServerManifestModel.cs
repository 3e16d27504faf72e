/*
 * Bundles the JSON config outputs, keyed by name, with a list of performance file paths for one
 * manifest.
 */
using System.Collections.Generic;
using Collector.Next;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models
{
    public class SqlServerManifestModel
    {
        public SqlServerManifestModel(Dictionary<string, object> jsonConfigFiles)
        {
            // Both constructors reject a null dictionary through Enforce.NotNull.
            Enforce.NotNull(jsonConfigFiles, nameof(jsonConfigFiles));

            this.JsonConfigFiles = jsonConfigFiles;
            // A config-only manifest gets an empty path list, so PerformanceFilePaths is non-null
            // after either constructor.
            this.PerformanceFilePaths = new List<string>();
        }
        
        public SqlServerManifestModel(Dictionary<string, object> jsonConfigFiles, IList<string> performanceFilePath)
        {
            Enforce.NotNull(jsonConfigFiles, nameof(jsonConfigFiles));
            Enforce.NotNull(performanceFilePath, nameof(performanceFilePath));

            this.JsonConfigFiles = jsonConfigFiles;
            // The caller's list is stored by reference, so later changes to it show up here.
            this.PerformanceFilePaths = performanceFilePath;
        }

        public Dictionary<string, object> JsonConfigFiles { get; set; }

        public IList<string> PerformanceFilePaths { get; set; }
    }
}
