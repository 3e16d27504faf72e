/*
 * Reads one performance data frame for a server at a given report time by passing the target and
 * timestamp to the injected frame model and awaiting its result.
 */
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.SyvoVel.Controllers.Impl
{
    public class PerformanceDataFrameController : IPerformanceDataFrameController
    {
        private readonly IPerformanceDataFrameModel _performanceDataFrameModel;

        public PerformanceDataFrameController(IPerformanceDataFrameModel performanceDataFrameModel)
        {
            _performanceDataFrameModel = performanceDataFrameModel;
        }

        /// <summary>
        /// The report context is not needed to read a frame.
        /// </summary>
        public async Task<IPerformanceDataFrame> Get(IPerformanceReportContext performanceReportContext, Server target, DateTime reportTimestamp, CancellationToken cancellationToken)
        {
            // A null target throws before the model is reached; reportTimestamp and the token go
            // through unchanged.
            if (target == null) throw new ArgumentNullException(nameof(target));

            return await _performanceDataFrameModel.Get(target, reportTimestamp, cancellationToken);
        }
    }
}
