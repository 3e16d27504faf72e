/*
 * Gets one performance data frame from a target server, stamped with the report timestamp, within
 * an existing report context.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.SyvoVel.DomainObjects;

namespace GartaTro.SyvoVel.Controllers
{
    public interface IPerformanceDataFrameController
    {
        Task<IPerformanceDataFrame> Get(IPerformanceReportContext performanceReportContext, Server target, DateTime reportTimestamp, CancellationToken cancellationToken);
    }
}
