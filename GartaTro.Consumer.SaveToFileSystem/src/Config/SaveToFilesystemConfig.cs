using System.IO;
using GartaTro.Collector.Common;

namespace GartaTro.Consumer.SaveToFileSystem.Config
{
    /// <summary>
    /// Save manifest to file system.
    /// </summary>
    public class SaveToFilesystemConfig
    {
        public SaveToFilesystemConfig()
        {
            // The default destination is the working directory at construction time, not at commit
            // time.
            Path = Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// Destination Filesystem path.
        /// </summary>
        public string Path { get; set; }
    }
}
