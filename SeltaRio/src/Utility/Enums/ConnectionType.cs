/*
 * How a target was added, passed with disks to the discovery updates. UNKNOWN is 0 and the
 * default.
 */
namespace SeltaRio.Utility.Enums {

    public enum ConnectionType {
        UNKNOWN,
        LOCAL,
        REMOTE,
        ACTIVE_DIRECTORY,
        ACTIVE_DIRECTORY_RETRY,
        CONFIG,
        IMPORT_SERVER_LIST,
        AUTOMATE,
        CSV,
        IPRANGE,
        IPLIST,
        EXCEL,
    }
    
}
