using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;

namespace GartaTro.SyvoVel.Controllers
{
    /// <summary>
    /// Produces the guest virtual machine performance of a vCenter host target, added to the frame
    /// accumulated so far.
    /// </summary>
    public interface IGuestVMPerformanceDataFrameController
    {
        Task<IPerformanceDataFrame> Get(IPerformanceReportContext performanceReportContext, Server target, DateTime reportTimestamp, CancellationToken cancellationToken, IStepProgressHandler stepProgressHandler, IPerformanceDataFrame accumulatedFrame);
    }
}
