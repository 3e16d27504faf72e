/*
 * Groups the quota, snapshot and daily consumption subsections under one Section.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.AdditionalInformation;

namespace GartaTro.WelleVex.AsupParser.Core.Sections
{
    public class AdditionalInformation : Section
    {
        public QuotaShowAll QuotaShowAll { get; set; }
        public SnapshotsSummary SnapshotsSummary { get; set; }
        public DailyConsumption DailyConsumption { get; set; }
    }
}
