namespace SeltaRio.Utility.Enums
{
    /// <summary>
    /// Lifecycle of a single selected server during remote connection and plan execution.
    /// </summary>
    public enum ConnectionStatusType
    {
        /// <summary>
        /// PENDING is the default value. Every state after IN_PROGRESS is final.
        /// </summary>
        PENDING,
        IN_PROGRESS,
        SUCCESS,
        CANCELLED,
        SKIPPED,
        FAILED
    }
}
