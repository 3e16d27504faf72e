namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    //Which type of scan was run during processing.
    public enum DeviceScanType
    {
        /// <summary>
        /// Ordinal values are implicit, so reordering members changes any stored numeric value.
        /// </summary>
        SSH,
        WMI,
    }
}
