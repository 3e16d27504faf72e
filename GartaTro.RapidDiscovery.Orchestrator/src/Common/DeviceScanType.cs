namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    /// <summary>
    /// Indicates the type of scan a device has been discovered using.
    /// </summary>
    public enum DeviceScanType
    {
        /// <summary>
        /// Scanned with a SSH (LINUX) engine plugin.
        /// </summary>
        SSH,

        /// <summary>
        /// Scanned with a WMI (Windows) engine plugin.
        /// </summary>
        WMI,

        /// <summary>
        /// Scanned with a vCenter (EvteTo) engine plugin.
        /// </summary>
        vCenter,
    }
}
