/*
 * Checks the inputs of a performance report run and passes each step to the injected report model.
 * GetPerformanceReportContext builds the context object that the other three methods require.
 * StartReportCreation, PublishPerformanceMetrics and EndReportCreation each take that context and
 * return the model's results as a dictionary from Operation to OperationResult. The controller
 * keeps no state between calls, so the caller must hold the context for the whole run.
 */
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.Models;
using Server = GartaTro.SyvoVel.DomainObjects.Server;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
namespace GartaTro.SyvoVel.Controllers.Impl
{
    public class PerformanceReportController : IPerformanceReportController
    {
        private readonly IPerformanceReportModel _performanceReportModel;

        public PerformanceReportController(IPerformanceReportModel performanceReportModel)
        {
            _performanceReportModel = performanceReportModel;
        }

        public IPerformanceReportContext GetPerformanceReportContext(DateTime startTime, TimeSpan collectorRunPlannedDuration, string reportFilePath, bool doLiveUpload = false, string collectorRunName = null, string projectName = null, bool anonymize = false)
        {
            // The report writers have no anonymized form: refuse rather than write real names.
            if (anonymize)
            {
                throw new NotSupportedException("Anonymized performance reports are not available.");
            }

            // A zero or negative planned duration throws, so for example TimeSpan.Zero or minus
            // one minute never reaches the model.
            if (collectorRunPlannedDuration <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(collectorRunPlannedDuration), collectorRunPlannedDuration, "Collector run planned duration must be greater than zero.");
            }

            // Run and project names are required only when doLiveUpload is true; without live
            // upload either may be null, empty or whitespace and is passed on as given.
            if (string.IsNullOrWhiteSpace(collectorRunName) && doLiveUpload)
            {
                throw new ArgumentException("Collector run name must be provided when live upload is requested.", nameof(collectorRunName));
            }

            if (string.IsNullOrWhiteSpace(projectName) && doLiveUpload)
            {
                throw new ArgumentException("Project name must be provided when live upload is requested.", nameof(projectName));
            }

            // The file path is checked for every run, live upload or not, and after the anonymize,
            // duration and name checks, so the first failing check in that order decides which
            // exception the caller gets.
            if (string.IsNullOrWhiteSpace(reportFilePath))
            {
                throw new ArgumentException(nameof(reportFilePath));
            }


            // The optional arguments are forwarded unchanged, and startTime is not checked here.
            var performanceReportContext = _performanceReportModel.GetPerformanceReportContext(startTime,
                collectorRunPlannedDuration,
                reportFilePath,
                doLiveUpload,
                collectorRunName,
                projectName);

            return performanceReportContext;
        }

        public async Task<IDictionary<Operation, OperationResult>> StartReportCreation(IPerformanceReportContext performanceReportContext, List<Server> servers, CancellationToken cancellationToken)
        {
            if (performanceReportContext == null) throw new ArgumentNullException(nameof(performanceReportContext));
            if (servers == null) throw new ArgumentNullException(nameof(servers));

            // The model takes the concrete PerformanceReportContext; the as cast gives null for
            // any other implementation of the interface, so the context passed in should be the
            // one GetPerformanceReportContext returned.
            return await _performanceReportModel.StartReportCreation(performanceReportContext as PerformanceReportContext, servers, cancellationToken);
        }

        /// <summary>
        /// previousFrame is not checked and may be null; both frames are cast to the concrete
        /// PerformanceDataFrame with as, which gives null for other implementations. The model's
        /// task is returned without awaiting, so the argument checks throw synchronously.
        /// </summary>
        public Task<IDictionary<Operation, OperationResult>> PublishPerformanceMetrics(IPerformanceReportContext performanceReportContext, Server target,
            IPerformanceDataFrame previousFrame, IPerformanceDataFrame newFrame, CancellationToken cancellationToken)
        {
            if (performanceReportContext == null) throw new ArgumentNullException(nameof(performanceReportContext));
            if (target == null) throw new ArgumentNullException(nameof(target));
            if (newFrame == null) throw new ArgumentNullException(nameof(newFrame));

            return _performanceReportModel.PublishPerformanceMetrics(performanceReportContext as PerformanceReportContext,
                previousFrame as PerformanceDataFrame,
                newFrame as PerformanceDataFrame,
                cancellationToken);
        }

        /// <summary>
        /// No cancellation token is taken here; endTime and userClosed go to the model as given.
        /// </summary>
        public async Task<IDictionary<Operation, OperationResult>> EndReportCreation(IPerformanceReportContext performanceReportContext, DateTime endTime, bool userClosed)
        {
            if (performanceReportContext == null) throw new ArgumentNullException(nameof(performanceReportContext));

            return await _performanceReportModel.EndReportCreation(performanceReportContext as PerformanceReportContext, endTime, userClosed);
        }
    }
}
