/*
 * Collects job monitoring data in three parts: a job list read through GetAPIReponseListAsync, a
 * summary by job state, and summaries per job type. The per-type part reads its job types from the
 * configured collector filters for this resource. It sends one connector request per type, wrapped
 * in the base class's error handler with a warning status. The three results are combined into a
 * JobMonitoringResponse.
 */
using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Utilities;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using GartaTro.Collector.Rubrik.Utilities.Progress;
using GartaTro.Collector.Rubrik.Utilities.Status;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Rubrik.Collectors.JobMonitorings
{
    public class JobMonitoringCollector : CollectorBase<JobMonitoringResponse>
    {
        public JobMonitoringCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector)
            : base(config, logger, rubrikConnector)
        {
        }

        public override ResourceType ResourceType => RubrikResourceType.JobMonitoring;

        public override async Task<JobMonitoringResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            // Only JobMonitoringInfoList from the pagination response is kept.
            PaginationResponse jobMonitoring = await GetAPIReponseListAsync("/job_monitoring", progressParameters, cancellationToken);
            JObject jobMonitoringByState = await GetResourceAsync("/job_monitoring/summary_by_job_state", progressParameters, cancellationToken);
            List<JObject> jobMonitoringByType = await GetJobMonitoringsByType(progressParameters, cancellationToken);

            return new JobMonitoringResponse {
                Jobs = jobMonitoring.JobMonitoringInfoList,
                JobsSummaryByState = jobMonitoringByState,
                JobsSummaryByType = jobMonitoringByType,
            };
        }

        /// <summary>
        /// The version defaults to "/api/v1" and is passed to every connector request; the caller
        /// here does not override it.
        /// </summary>
        private async Task<List<JObject>> GetJobMonitoringsByType(ProgressParameters progressParameters, CancellationToken cancellationToken, string version = "/api/v1")
        {
            // Starts empty. Inside the loop, one key (the filter's parameter name) is overwritten
            // on each pass, so every request carries exactly one job type.
            IDictionary<string, string> queryParams = new Dictionary<string, string>
            {
            };
            // Declared outside the callback so that whatever the callback adds is what this method
            // returns.
            List<JObject> jobMonitoringByType = new List<JObject>();

            await HandleExceptionAsync("Error gathering the " + ResourceType.Description + " (Job Monitoring by Type).", StatusType.Warning, async () =>
            {
                using var loggerScope = new LoggerScope(Logger, LogLevel.Info, "Collecting " + ResourceType.Description + " (Job Monitoring by Type).");
                // Finds the filter whose Endpoint is the per-type summary path. Its EnumFilter
                // pairs a query parameter name (Item1) with the values to send (Item2).
                CollectorParameters jobParameters = Config.CollectorFilters[ResourceType].FirstOrDefault(p => p.Endpoint == "/job_monitoring/summary_by_job_type");

                // For job types X and Y under parameter p, two requests go out, first with p=X and
                // then with p=Y. Their objects are added in that order.
                foreach (var jobType in jobParameters.EnumFilter.Item2)
                {
                    queryParams[jobParameters.EnumFilter.Item1] = jobType;

                    // The inner await yields the connector's response, and the outer one awaits
                    // its conversion to a JObject.
                    JObject jobMonitoringByTypeResponse = await (await RubrikConnector.GetAsync("/job_monitoring/summary_by_job_type", cancellationToken, version, queryParams)).ToJObject();
                    jobMonitoringByType.Add(jobMonitoringByTypeResponse);
                }

                Logger.Log(LogLevel.Debug, $"{"/job_monitoring/summary_by_job_type"} {jobMonitoringByType}");
                // Progress is advanced once for the whole loop, not once per job type.
                UpdateProgressParams(progressParameters);
                // Reports the number of per-type summaries collected.
                loggerScope.Completed(jobMonitoringByType.Count);
                return;
            }).ConfigureAwait(false);

            return jobMonitoringByType;
        }
    }
}
