/*
 * Ways to choose what a Dossier file system scan covers: drives, paths or an imported file; it is
 * separate from the other FileSystemScans enum by namespace.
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
