using GartaTro.Collector.Common;

namespace GartaTro.Consumer.SaveToFileSystem.Config
{
    /// <summary>
    /// Commit options
    /// </summary>
    public class SaveToFilesystemCommitOptions
    {
        /// <summary>
        /// Path to copy to.
        /// </summary>
        public string Path { get; set; }
    }
}
