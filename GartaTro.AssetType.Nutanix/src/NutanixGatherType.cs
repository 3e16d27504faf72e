namespace GartaTro.AssetType.Nutanix
{
    /// <summary>
    /// Gather type names for the NUTANIX resource type.
    /// </summary>
    public static class NutanixGatherType
    {
        /// <summary>       
        /// Configuration        
        /// </summary>
        public const string Config = "config";
    }
}
