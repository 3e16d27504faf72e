/*
 * The model side of the performance report stages, using the PerformanceReportContext and
 * PerformanceDataFrame types. Unlike the controller, it takes no anonymize flag and requires the
 * live upload switch, run name and project name. Its publish call takes only the previous and new
 * frames, with no Server target. Each stage returns an OperationResult per Operation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.DomainObjects;

namespace GartaTro.SyvoVel.Models
{
    public interface IPerformanceReportModel
    {
        PerformanceReportContext GetPerformanceReportContext(DateTime startTime, TimeSpan collectorRunPlannedDuration, string reportFilePath, bool doLiveUpload, string collectorRunName, string projectName);
        Task<IDictionary<Operation, OperationResult>> StartReportCreation(PerformanceReportContext performanceReportContext, List<DomainObjects.Server> servers, CancellationToken cancellationToken);
        Task<IDictionary<Operation, OperationResult>> PublishPerformanceMetrics(PerformanceReportContext performanceReportContext, PerformanceDataFrame previousFrame, PerformanceDataFrame newFrame, CancellationToken cancellationToken);
        Task<IDictionary<Operation, OperationResult>> EndReportCreation(PerformanceReportContext performanceReportContext, DateTime endTime, bool userClosed);
    }
}
