/*
 * Collects nine status subsections under one Section. Most hold DataTables, but the availability
 * figures are strings, the CIFS shares are keyed lists of pairs, and the replication stats are a
 * list of dictionaries.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;

namespace GartaTro.WelleVex.AsupParser.Core.Sections
{
    public class GeneralStatus : Section
    {
        public SystemAvailabilityMetric SystemAvailabilityMetric { get; set; }
        public EnclosureShowSummary EnclosureShowSummary { get; set; }
        public EnclosureShowAll EnclosureShowAll { get; set; }
        public EnclosureShowTopology EnclosureShowTopology { get; set; }
        public CurrentAlerts CurrentAlerts { get; set; }
        public ReplicationStatus ReplicationStatus { get; set; }
        public NvramStatus NvramStatus { get; set; }
        public CifsShares CifsShares { get; set; }
        public NetShowHardware NetShowHardware { get; set; }
    }
}
