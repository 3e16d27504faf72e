/*
 * Connection settings of the files-collector asset type (GartaTro.AssetType.FilesCollector), whose
 * library is not in this tree: the asset type that picks report files from disk and stores them
 * in the manifest under TargetFolder, tagged with AssetType (e.g. NETWORKER, NETBACKUP). Only the
 * members the desktop flows set are written here, so the flows compile; with the library absent,
 * the session finds no asset type for this config and the connection step reports that error.
 */
namespace GartaTro.AssetType.FilesCollector.Config
{
    public class FilesCollectorConfig
    {
        public string TargetFolder { get; set; }
        public string AssetType { get; set; }
    }
}
