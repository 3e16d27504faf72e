/*
 * Fetches two single report resources from the v1 API, the compliance summary and the compliance
 * summary by SLA, using the non-list resource helper. They are fetched in sequence. Only the
 * second request gets a URL parameter. Both results go unchanged into one response.
 */
using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using GartaTro.Collector.Rubrik.Utilities.Progress;
using GartaTro.Collector.Rubrik.Utilities;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Rubrik.Collectors.Reports
{
    public class ReportsCollector : CollectorBase<ReportsResponse>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportsCollector" /> class.
        /// </summary>
        /// <param name="config">The configuration settings.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="rubrikConnector">The client connector.</param>
        public ReportsCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector) : base(config, logger, rubrikConnector)
        {
        }

        public override ResourceType ResourceType => RubrikResourceType.Reports;

        public override async Task<ReportsResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Passing null sends this request without extra URL parameters, unlike the SLA request
            // below.
            var complianceSummary = await GetResourceAsync("/report/compliance_summary", progressParameters, cancellationToken, "/api/v1", null);

            // The only parameter is snapshot_range set to AllSnapshots; how it is added to the URL
            // is left to GetResourceAsync.
            var urlParameters = new Dictionary<string, string>
            {
                { "snapshot_range", "AllSnapshots" },
            };

            var complianceSummarySla = await GetResourceAsync("/report/compliance_summary_sla", progressParameters, cancellationToken, "/api/v1", urlParameters);

            return new ReportsResponse
            {
                ComplianceSummary = complianceSummary,
                ComplianceSummarySla = complianceSummarySla
            };
        }
    }
}
