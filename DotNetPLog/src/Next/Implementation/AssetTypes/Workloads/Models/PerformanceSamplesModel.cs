/*
 * Wraps a list of SqlServerPerformanceModel samples; the list stays null until assigned.
 */
using System.Collections.Generic;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models
{
    public class PerformanceSamplesModel
    {
        public List<SqlServerPerformanceModel> PerformanceSamples { get; set; }
    }
}
