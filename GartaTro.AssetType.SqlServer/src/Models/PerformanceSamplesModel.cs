/*
 * Wraps a list of legacy performance samples; the list starts out null.
 */
using System.Collections.Generic;

namespace GartaTro.AssetType.SqlServer.Models
{
    public class PerformanceSamplesModel
    {
        public List<SqlServerPerformanceModel> PerformanceSamples { get; set; }
    }
}
