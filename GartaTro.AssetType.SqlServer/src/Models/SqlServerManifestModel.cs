/*
 * Pairs JSON config content keyed by string with a list of performance file paths; both
 * constructors check their inputs with Enforce.NotNull, and the config-only constructor starts
 * with an empty path list.
 */
using System.Collections.Generic;
using GartaTro.Collector.Common.Helper;

namespace GartaTro.AssetType.SqlServer.Models
{
    public class SqlServerManifestModel
    {
        public SqlServerManifestModel(Dictionary<string, object> jsonConfigFiles)
        {
            Enforce.NotNull(jsonConfigFiles, nameof(jsonConfigFiles));
            JsonConfigFiles = jsonConfigFiles;
            PerformanceFilePaths = new List<string>();
        }

        /// <summary>
        /// Stores the caller's list object itself, so later changes the caller makes to that list
        /// show through PerformanceFilePaths.
        /// </summary>
        public SqlServerManifestModel(Dictionary<string, object> jsonConfigFiles, IList<string> performanceFilePath)
        {
            Enforce.NotNull(jsonConfigFiles, nameof(jsonConfigFiles));
            Enforce.NotNull(performanceFilePath, nameof(performanceFilePath));
            JsonConfigFiles = jsonConfigFiles;
            PerformanceFilePaths = performanceFilePath;
        }

        public Dictionary<string, object> JsonConfigFiles { get; set; }
        public IList<string> PerformanceFilePaths { get; set; }
    }
}
