/*
 * Gather options of the files-collector asset type (library not in this tree, see
 * FilesCollectorConfig): the report files to gather, and whether missing ones are skipped.
 */
namespace GartaTro.AssetType.FilesCollector.Config
{
    public class FilesCollectorGatherFilesOptions
    {
        public string[] Files { get; set; }
        public bool IgnoreMissingFiles { get; set; }
    }
}
