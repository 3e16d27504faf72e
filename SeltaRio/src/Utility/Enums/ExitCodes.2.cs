/*
 * Lists process exit codes. The first four are pinned to 0 through 3 and the rest continue
 * implicitly, so COLLECTOR_RUN_ABORTED equals 10.
 */
namespace SeltaRio.Utility.Enums
{
    /// <summary>
    /// Application exit codes
    /// </summary>
    public enum ExitCodes
    {
        NONE = 0,
        APP_CLOSED = 1,
        EULA_DECLINED = 2,
        IDENTITY_NOT_CONFIRMED = 3,
        DEMO_TERMS_DECLINED,
        COLLECTOR_RUN_CANCELLED,
        EXPIRED_OR_OBSOLETE_COLLECTOR,
        UNHANDLED_EXCEPTION,
        IMMINENT_COLLECTOR_EXPIRATION,
        UPGRADE_COLLECTOR_VERSION,
        COLLECTOR_RUN_ABORTED
    }
}
