/*
 * Performance query result: the kept file entries plus the computed start and end of the covered
 * time range.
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
