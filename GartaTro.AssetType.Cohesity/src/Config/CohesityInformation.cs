/*
 * Holds the cluster host and user name reported for the asset.
 */
namespace GartaTro.AssetType.Cohesity.Config
{
    public class CohesityInformation
    {
        public string Host { get; set; }
        public string User { get; set; }
    }
}
