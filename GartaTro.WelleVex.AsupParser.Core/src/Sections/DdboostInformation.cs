/*
 * Groups DDBOOST subsections into two sets, configuration and statistics, under one Section. Each
 * set follows its own pattern in DdboostInformationPattern.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation;

namespace GartaTro.WelleVex.AsupParser.Core.Sections
{
    public class DdboostInformation : Section
    {
        // DDBOOST configuration
        public DdboostStorageUnitShowTypeBoostFs DdboostStorageUnitShowTypeBoostFs { get; set; }
        public DdboostOptionShow DdboostOptionShow { get; set; }
        public DdboostFileReplicationOptionShow DdboostFileReplicationOptionShow { get; set; }
        public IfgroupShowConfig IfgroupShowConfig { get; set; }

        // DDBOOST statistics
        public DdboostFileReplicationShowStats DdboostFileReplicationShowStats { get; set; }
        /// <summary>
        /// Its pattern needs the BoostFS storage-unit heading to follow this block in the input.
        /// </summary>
        public DdboostConnectionsDetailed DdboostConnectionsDetailed { get; set; }
    }
}
