/*
 * The model counterpart of IPerformanceDataFrameController.Get. It takes the same target and
 * timestamp but no report context, and returns a PerformanceDataFrame.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.DomainObjects;

namespace GartaTro.SyvoVel.Models
{
    public interface IPerformanceDataFrameModel
    {
        Task<PerformanceDataFrame> Get(DomainObjects.Server target, DateTime reportTimestamp, CancellationToken cancellationToken);
    }
}
