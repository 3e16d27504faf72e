/*
 * Pairs a file's path with its size, stored as a long.
 */
namespace SeltaRio.Models.ViewModels.Collectors
{
    public class Files
    {
        public string FilePath
        {
            get; set;
        }

        public long FileSize { get; set; }
    }
}
