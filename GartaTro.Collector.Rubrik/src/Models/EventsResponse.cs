/*
 * Carries the collected event records as one Events section, with the record count as the item
 * total.
 */
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class EventsResponse: CollectorResponseBase
    {
        public EventsResponse() : base(RubrikResourceType.Events)
        {
        }

        /// <summary>
        /// Not initialized, so assign it before GetTotalItems or reading Count throws
        /// NullReferenceException.
        /// </summary>
        public List<JObject> Events { get; set; }

        public override int GetTotalItems()
        {
            return Events.Count;
        }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("Events", Events);
        }
    }
}
