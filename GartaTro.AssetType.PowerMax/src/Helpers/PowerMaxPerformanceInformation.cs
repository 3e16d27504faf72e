/*
 * Groups per-file details with the start and end of a performance date range.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.PowerMax.Helpers
{
    public class PowerMaxPerformanceInformation
    {
        public List<PowerMaxFileInfo> FileInfos { get; set; }
        public DateTime RangeStartDate { get; set; }
        public DateTime RangeEndDate { get; set; }
    }
}
