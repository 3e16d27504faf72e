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
        FAILED

    }
}
