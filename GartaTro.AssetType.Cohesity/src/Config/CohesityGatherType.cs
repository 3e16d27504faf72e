namespace GartaTro.AssetType.Cohesity.Config
{
    /// <summary>
    /// Encapsulates the list of collector resources.
    /// </summary>
    public static class CohesityGatherType
    {
        /// <summary>
        /// Configuration
        /// </summary>
        public const string Config = "config";
    }
}
