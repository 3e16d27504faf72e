/*
 * Reads the configuration update list through the base class's paginated reader at
 * /config/history/list_updates and returns it as the only field of a ConfigHistoryResponse. The
 * constructor passes config, logger and connector to the base class unchanged.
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

namespace GartaTro.Collector.Rubrik.Collectors.ConfigHistory
{
    public class ConfigHistoryCollector : CollectorBase<ConfigHistoryResponse>
    {
        public ConfigHistoryCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector)
            : base(config, logger, rubrikConnector)
        {
        }

        public override ResourceType ResourceType => RubrikResourceType.ConfigHistory;

        public override async Task<ConfigHistoryResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Progress parameters and the cancellation token go straight to the base reader. The
            // response is built only after this await completes.
            List<JObject> updateSummary = await GetPaginatedResourceListAsync("/config/history/list_updates", progressParameters, cancellationToken);

            return new ConfigHistoryResponse {
                ConfigurationUpdateSummary = updateSummary,
            };
        }
    }
}
