/*
 * Exit reasons passed to IAppRunner.ShutdownApplication. The implicit values run from NONE 0 to
 * COLLECTOR_RUN_ABORTED 10, so inserting a member renumbers every later one.
 */
namespace SeltaRio.Utility.Enums
{
    public enum ExitCodes
    {
        NONE,

        APP_CLOSED,
        EULA_DECLINED,
        IDENTITY_NOT_CONFIRMED,

        DEMO_TERMS_DECLINED,
        COLLECTOR_RUN_CANCELLED,
        EXPIRED_OR_OBSOLETE_COLLECTOR,
        UNHANDLED_EXCEPTION,
        IMMINENT_COLLECTOR_EXPIRATION,
        UPGRADE_COLLECTOR_VERSION,
        COLLECTOR_RUN_ABORTED
    }
}
