using SeltaRio.Models.ViewModels.Windows.RapidDiscovery.Login;

namespace SeltaRio.Services.Modals.RapidDiscovery
{
    /// <summary>
    /// This enumeration indicates the high-level phase of the scan in progress
    /// </summary>

    public enum ScanPhase
    {
        /// <summary>
        /// None means no scan is running.
        /// </summary>
        None,
        Connecting,
        Scanning
    }
}
