/*
 * Runs a performance report through stages that share one context. GetPerformanceReportContext
 * builds that context, and the other three calls each take it. StartReportCreation is given the
 * servers, PublishPerformanceMetrics is given a target with its previous and new frames, and
 * EndReportCreation takes an end time and whether the user closed the run. Each returns an
 * OperationResult per Operation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.SyvoVel.DomainObjects;

namespace GartaTro.SyvoVel.Controllers
{
    public interface IPerformanceReportController
    {
        /// <summary>
        /// If left out, live upload and anonymizing are off, and the run and project names are
        /// null.
        /// </summary>
        IPerformanceReportContext GetPerformanceReportContext(DateTime startTime, TimeSpan collectorRunPlannedDuration, string reportFilePath, bool doLiveUpload = false, string collectorRunName = null, string projectName = null, bool anonymize = false);
        Task<IDictionary<Operation, OperationResult>> StartReportCreation(IPerformanceReportContext performanceReportContext, List<Server> servers, CancellationToken cancellationToken);
        Task<IDictionary<Operation, OperationResult>> PublishPerformanceMetrics(IPerformanceReportContext performanceReportContext, Server target, IPerformanceDataFrame previousFrame, IPerformanceDataFrame newFrame, CancellationToken cancellationToken);
        /// <summary>
        /// Unlike the other stages, this one takes no CancellationToken.
        /// </summary>
        Task<IDictionary<Operation, OperationResult>> EndReportCreation(IPerformanceReportContext performanceReportContext, DateTime endTime, bool userClosed);
    }
}
