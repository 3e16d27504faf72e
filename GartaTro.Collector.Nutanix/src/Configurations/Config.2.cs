/*
 * Holds the collector's settings: two pagination value maps, per-resource-type lists of endpoint
 * parameters, and a stack-trace flag. The two Filter properties hand out a new copy of the
 * matching Values map on every read.
 */
using GartaTro.Collector.Nutanix.Utilities;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Configurations
{
    [ExcludeFromCodeCoverage]
    public class Config
    {
        public Dictionary<string, string> PageCountPaginationValues { get; set; }

        public Dictionary<string, string> OffsetLengthPaginationValues { get; set; }

        /// <summary>
        /// Starts empty, so a lookup by resource type works before anything is configured.
        /// </summary>
        public Dictionary<ResourceType, List<CollectorParameters>> CollectorFilters { get; set; } = new Dictionary<ResourceType, List<CollectorParameters>>();

        public Config()
        {
        }

        public bool IsStackTraceEnabled { get; set; }

        public Dictionary<string, string> PageCountPaginationFilter
        {
            get
            {
                // Callers get a copy, so their edits never reach the stored values. A null
                // PageCountPaginationValues makes the Dictionary copy constructor throw.
                return new Dictionary<string, string>(PageCountPaginationValues);
            }
        }

        public Dictionary<string, string> OffsetLengthPaginationFilter
        {
            get
            {
                return new Dictionary<string, string>(OffsetLengthPaginationValues);
            }
        }

        public class CollectorParameters
        {
            public CollectorParameters()
            {
            }

            public string Endpoint { get; set; }

            /// <summary>
            /// An entry is on unless configuration sets it to false.
            /// </summary>
            public bool Enabled { get; set; } = true;

            public Dictionary<string, string> QueryParams { get; set; }
        }
    }
}
