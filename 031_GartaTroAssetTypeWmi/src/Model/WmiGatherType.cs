namespace GartaTro.AssetType.Wmi.Model
{
    public static class WmiGatherType
    {
        /// <summary>
        /// The gather type value used for configuration collection.
        /// </summary>
        public const string Config = "config";
    }
}
