namespace SeltaRio.Utility.Enums
{
    /// <summary>
    /// Status of a button tab identifying its current state across the collector UI.
    /// </summary>
    public enum ButtonTabStatus
    {
        /// <summary>
        /// None is the default value, before any status has been set.
        /// </summary>
        None,
        Selected, // Selected and enabled
        Disabled, // Not selected and grayed out
        Hidden // The tab is hidden from the user
    }
}
