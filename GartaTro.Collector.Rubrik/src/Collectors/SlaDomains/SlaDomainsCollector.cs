/*
 * Fetches the SLA domain list in one paginated request and returns it in the response, with no
 * follow-up calls. Unlike the other collectors here, it targets the v2 API.
 */
using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using GartaTro.Collector.Rubrik.Utilities.Progress;
using GartaTro.Collector.Rubrik.Utilities;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Rubrik.Collectors.SlaDomains
{
    public class SlaDomainsCollector : CollectorBase<SlaDomainsResponse>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SlaDomainsCollector" /> class.
        /// </summary>
        /// <param name="config">The configuration settings.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="rubrikConnector">The client connector.</param>
        public SlaDomainsCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector) : base(config, logger, rubrikConnector)
        {
        }

        public override ResourceType ResourceType => RubrikResourceType.SlaDomains;

        public override async Task<SlaDomainsResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // The "/api/v2" prefix is the only difference from the v1 list calls the other
            // collectors make.
            var slaDomains = await GetPaginatedResourceListAsync("/sla_domain", progressParameters, cancellationToken, "/api/v2");
            
            // The list is returned as fetched, with no ids taken from it.
            return new SlaDomainsResponse
            {
                SlaDomains = slaDomains,
            };
        }

    }
}
