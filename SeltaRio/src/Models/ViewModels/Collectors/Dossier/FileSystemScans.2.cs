/*
 * Ways to scope a file system scan: drives, paths or an imported file.
 */
namespace SeltaRio.Models.ViewModels.Collectors.Dossier
{
    public enum FileSystemScans
    {
        SelectDrives,
        SelectPaths,
        ImportFile
    }
}
