using GartaTro.Collector.Rubrik.Utilities;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Configurations
{

    [ExcludeFromCodeCoverage]
    public class Config : IConfig
    {
        public bool IsStackTraceEnabled { get; set; }
        public string ClusterIp { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Defaults to 300 unless the settings supply another value.
        /// </summary>
        public int ConnectionTimeout { get; set; } = 300;

        /// <summary>
        /// Maps each resource type to the list of API calls made for it, starting empty.
        /// </summary>
        public Dictionary<ResourceType, List<CollectorParameters>> CollectorFilters { get; set; }
            = new Dictionary<ResourceType, List<CollectorParameters>>();

        /// <summary>
        /// This paramater will hold pagination key and value pair that will be 
        /// shared on all the query made on rubrik collector library.
        /// </summary>
        public Dictionary<string, string> PaginationFilter => new Dictionary<string, string>
        {
            {"offset", "0"},
            {"limit", "25"}
        };
    }

}
