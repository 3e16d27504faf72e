/*
 * Pairs a file's path with its size, with one entry for each file listed under a folder.
 */
namespace SeltaRio.Models.ViewModels.Collectors
{
    public class Files
    {
        public string FilePath { get; set; }
        public long FileSize { get; set; }
    }
}
