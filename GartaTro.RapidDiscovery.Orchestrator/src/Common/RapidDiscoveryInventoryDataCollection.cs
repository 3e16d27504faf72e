/*
 * One scan's status and collected data, used by RapidDiscoveryDevice.InventoryDataCollections,
 * the orchestrator's scans and import, and CapacitySummaryModel.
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
