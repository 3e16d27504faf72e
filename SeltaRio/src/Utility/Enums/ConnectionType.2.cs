namespace SeltaRio.Utility.Enums
{
    /// <summary>
    /// Trigger from which a connection attempt originated, driving retry eligibility and UI behavior.
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// UNKNOWN is the default value. The retry path for Active Directory has its own member.
        /// </summary>
        UNKNOWN,
        LOCAL,
        REMOTE,
        ACTIVE_DIRECTORY,
        ACTIVE_DIRECTORY_RETRY,
        CONFIG,
        IMPORT_SERVER_LIST,
        AUTOMATE
    }
}
