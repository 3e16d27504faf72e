namespace SeltaRio.Utility.Enums
{
    /// <summary>
    /// Phases that drive transitions between panels and UI changes.
    /// </summary>
    public enum CollectionPhase
    {
        /// <summary>
        /// None is the default before any phase starts. CollectingInfo comes before Running.
        /// </summary>
        None,
        CollectingInfo,
        Running,    //  Active collection
        Success,    //  Collection and upload completed successfully
        Error,      //  Error occurred, or cancelled.
    }
}
