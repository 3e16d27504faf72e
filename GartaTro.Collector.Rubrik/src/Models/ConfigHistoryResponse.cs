/*
 * Carries the configuration update summary records for one collection as a single section named
 * ConfigurationUpdateSummary.
 */
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class ConfigHistoryResponse : CollectorResponseBase
    {
        public ConfigHistoryResponse() : base(RubrikResourceType.ConfigHistory)
        {
        }

        /// <summary>
        /// Starts null, so it must be assigned before GetTotalItems, which reads Count directly.
        /// </summary>
        public List<JObject> ConfigurationUpdateSummary { get; set; }

        public override int GetTotalItems()
        {
            return ConfigurationUpdateSummary.Count;
        }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("ConfigurationUpdateSummary", ConfigurationUpdateSummary);
        }
    }
}
