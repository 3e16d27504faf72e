/*
 * Holds the data-movement schedule and throttle as raw strings.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Subsections.CloudTierInformation
{
    public class CloudDataMovementConfiguration : Subsection
    {
        public string Schedule { get; set; }
        public string Throttle { get; set; }
    }
}
