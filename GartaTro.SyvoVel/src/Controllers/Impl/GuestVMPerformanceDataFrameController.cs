using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;

namespace GartaTro.SyvoVel.Controllers.Impl
{
    /// <summary>
    /// Guest VM performance has no reader and no report form in this library (performance frames
    /// are read over WMI only, and the report's inventory holds WMI servers only), so every call is
    /// refused. The collector run asks for it only after a host frame of a vCenter target, which
    /// the WMI frame reader does not give.
    /// </summary>
    public class GuestVMPerformanceDataFrameController : IGuestVMPerformanceDataFrameController
    {
        public Task<IPerformanceDataFrame> Get(IPerformanceReportContext performanceReportContext, Server target, DateTime reportTimestamp, CancellationToken cancellationToken, IStepProgressHandler stepProgressHandler, IPerformanceDataFrame accumulatedFrame)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));

            throw new NotSupportedException("Guest VM performance is not available for " + target.ServerAddress + ".");
        }
    }
}
