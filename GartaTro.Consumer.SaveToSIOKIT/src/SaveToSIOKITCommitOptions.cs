/*
 * The folder and file name of the .siokit package; SeltaRio's packaging, Kubernetes and SQL Server
 * steps use them.
 */
namespace GartaTro.Consumer.SaveToSIOKIT
{
    public class SaveToSIOKITCommitOptions
    {
        /// <summary>
        /// Folder the package is written to; created when missing.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// File name of the package inside Path, extension included; an existing file is replaced.
        /// </summary>
        public string FileName { get; set; }
    }
}
