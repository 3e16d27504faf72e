/*
 * Reads the latest events through the base class's paginated reader at /event/latest and returns
 * them as the only field of an EventsResponse. The constructor passes its dependencies to the base
 * class unchanged.
 */
using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Utilities;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using GartaTro.Collector.Rubrik.Utilities.Progress;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Rubrik.Collectors.Events
{
    public class EventsCollector : CollectorBase<EventsResponse>
    {
        public EventsCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector)
            : base(config, logger, rubrikConnector)
        {
        }

        public override ResourceType ResourceType => RubrikResourceType.Events;

        public override async Task<EventsResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // The result list is stored as returned, with no filtering or reshaping.
            List<JObject> events = await GetPaginatedResourceListAsync("/event/latest", progressParameters, cancellationToken);

            return new EventsResponse {
                Events = events,
            };
        }
    }
}
