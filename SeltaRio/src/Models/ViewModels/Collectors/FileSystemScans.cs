/*
 * Two file system scan selections, SelectPerf and SelectImpl.
 */
namespace SeltaRio.Models.ViewModels.Collectors
{
    public enum FileSystemScans
    {
        SelectPerf,
        SelectImpl
    }
}
