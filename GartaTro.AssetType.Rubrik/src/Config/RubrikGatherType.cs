namespace GartaTro.AssetType.Rubrik.Config
{
    /// <summary>
    /// Gather Types for Rubrik.
    /// </summary>
    public static class RubrikGatherType
    {
        #pragma warning disable 1591
        /// <summary>
        /// Must match the GatherType named in the adaptor's registration attribute.
        /// </summary>
        public const string Config = "config";
        #pragma warning restore 1591
    }
}
