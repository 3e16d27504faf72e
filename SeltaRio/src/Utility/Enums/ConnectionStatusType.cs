/*
 * Connection progress states. PENDING is 0 and therefore the default.
 */
namespace SeltaRio.Utility.Enums
{
    public enum ConnectionStatusType
    {
        PENDING,
        IN_PROGRESS,
        SUCCESS,
        CANCELLED,
        SKIPPED,
        FAILED,
        /// <summary>
        /// A row of the Active Directory connection windows that has not been tried yet (the names the
        /// server flow V1 uses for it).
        /// </summary>
        NOT_STARTED = PENDING,
        NEW = PENDING,
        RUN_SCAN = PENDING

    }
}
