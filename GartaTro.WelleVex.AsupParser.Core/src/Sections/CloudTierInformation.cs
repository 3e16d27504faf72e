/*
 * Groups the cloud cleaning settings, the data-movement settings and the cloud unit table into one
 * Section.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.CloudTierInformation;

namespace GartaTro.WelleVex.AsupParser.Core.Sections
{
    public class CloudTierInformation : Section
    {
        public CloudCleaningConfiguration CloudCleaningConfiguration { get; set; }
        public CloudDataMovementConfiguration CloudDataMovementConfiguration { get; set; }
        public CloudUnitList CloudUnitList { get; set; }
    }
}
