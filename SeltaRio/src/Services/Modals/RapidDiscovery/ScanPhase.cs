/*
 * Phases of a scan. None is 0 and the default.
 */
namespace SeltaRio.Services.Modals.RapidDiscovery
{
    public enum ScanPhase
    {
        None,
        Connecting,
        Scanning,
    }
}
