using System.Collections.Generic;

namespace GartaTro.Cloud.Azure.Collector.Model
{
    public class Config
    {
        /// <summary>
        /// Region names (e.g. "eastus"); the collection status holds one entry per region listed
        /// here.
        /// </summary>
        public List<string> AllRegions { get; } = new List<string>();
    }
}
