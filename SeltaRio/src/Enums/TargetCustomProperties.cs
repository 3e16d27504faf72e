namespace SeltaRio.Enums
{
    /// <summary>
    /// Static class for target custom properties. This is useful when asset specific options need to be enabled/disabled. 
    /// This is provided for consistency in key names.
    /// </summary>
    public static class TargetCustomProperties
    {
        /// <summary>
        /// The returned text is the key itself, so editing it changes the key.
        /// </summary>
        public static string GuestVMPerfProperty => "GuestVMPerformance";
        public static string InventoryModeProperty => "InventoryMode";
    }
}
