namespace SeltaRio.Utility.Classes
{
    /// <summary>
    ///  Purpose of the enum is to identify the mode in which the Valdafen is being run.
    /// </summary>
    public enum CollectorMode
    {
        /// <summary>
        /// None is the default value, before any mode has been chosen.
        /// </summary>
        None,
        Manual,
        PreConfig,
        Automatic
    }
}
