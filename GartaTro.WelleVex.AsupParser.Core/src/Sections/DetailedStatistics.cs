/*
 * Collects eight subsections under one Section. Their shapes vary: the two cleaning values are
 * strings, the port details are a list of dictionaries, and the rest are tables or keyed table
 * maps.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics;

namespace GartaTro.WelleVex.AsupParser.Core.Sections
{
    public class DetailedStatistics : Section
    {
        public FileDistribution FileDistribution { get; set; }
        public FilesystemCleaningConfiguration FilesystemCleaningConfiguration { get; set; }
        public ScsitargetPortShowDetailedAll ScsitargetPortShowDetailedAll { get; set; }
        public ScsitargetPortShowDetailedStats ScsitargetPortShowDetailedStats { get; set; }
        public ScsitargetGroupShowList ScsitargetGroupShowList { get; set; }
        public VtlPoolSummary VtlPoolSummary { get; set; }
        public VtlConfiguration VtlConfiguration { get; set; }
        public VtlGroupsConfiguration VtlGroupsConfiguration { get; set; }
    }
}
