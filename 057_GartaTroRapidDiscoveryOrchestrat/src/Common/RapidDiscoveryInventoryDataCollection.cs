/*
 * Written for this build from its callers (RapidDiscoveryDevice.InventoryDataCollections, the
 * orchestrator's scans and import, CapacitySummaryModel): one scan's status and collected data.
 */
namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    public class RapidDiscoveryInventoryDataCollection
    {
        public RapidDiscoveryScanStatus ScanStatus { get; set; }

        /// <summary>
        /// The scan's information object (SshInformation, WmiInformation, VCenterInformation or the
        /// connection information); JSON after an import.
        /// </summary>
        public object Information { get; set; }
    }
}
