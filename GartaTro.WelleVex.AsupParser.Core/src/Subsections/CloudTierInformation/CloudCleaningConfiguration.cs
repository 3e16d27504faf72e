/*
 * Holds the cloud cleaning frequency and throttle as raw strings.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Subsections.CloudTierInformation
{
    public class CloudCleaningConfiguration : Subsection
    {
        public string Frequency { get; set; }
        public string Throttle { get; set; }
    }
}
