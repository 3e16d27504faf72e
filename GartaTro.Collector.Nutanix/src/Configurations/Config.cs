/*
 * Collector settings: whether stack traces are logged, two sets of pagination query values, and
 * per-resource-type endpoint filters. CollectorBase reads these filters to decide whether an
 * endpoint runs and what query parameters it gets.
 */
using GartaTro.Collector.Nutanix.Utilities;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Configurations
{
    [ExcludeFromCodeCoverage]
    public class Config
    {
        public bool IsStackTraceEnabled { get; set; }

        public Dictionary<string, string> PageCountPaginationValues { get; set; }
        /// <summary>
        /// Returns a fresh copy on every read, so callers can change entries without touching the
        /// configured values. Reading it while PageCountPaginationValues is null throws
        /// ArgumentNullException.
        /// </summary>
        public Dictionary<string, string> PageCountPaginationFilter 
        { 
            get
            {
                return new Dictionary<string, string>(this.PageCountPaginationValues);
            }
        }

        public Dictionary<string, string> OffsetLengthPaginationValues { get; set; }
        public Dictionary<string, string> OffsetLengthPaginationFilter 
        { 
            get
            {
                return new Dictionary<string, string>(this.OffsetLengthPaginationValues);
            }
        }

        /// <summary>
        /// Starts empty. A resource type or endpoint missing from this dictionary counts as
        /// enabled, with no extra query parameters.
        /// </summary>
        public Dictionary<ResourceType,List<CollectorParameters>> CollectorFilters { get; set; } = new Dictionary<ResourceType, List<CollectorParameters>>();

        public class CollectorParameters
        {
            public string Endpoint { get; set; }
            public bool Enabled { get; set; } = true;
            public Dictionary<string, string> QueryParams { get; set; }
        }
    }
}
