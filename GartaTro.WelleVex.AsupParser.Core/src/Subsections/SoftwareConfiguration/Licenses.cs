/*
 * Holds two license tables, capacity and feature, plus the licensing scheme and the licensed
 * active tier capacity as strings.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.SoftwareConfiguration
{
    public class Licenses : Subsection
    {
        public DataTable CapacityLicenses { get; set; }
        public DataTable FeatureLicenses { get; set; }
        public string LicensingScheme { get; set; }
        public string LicensedActiveTierCapacity { get; set; }
    }
}
