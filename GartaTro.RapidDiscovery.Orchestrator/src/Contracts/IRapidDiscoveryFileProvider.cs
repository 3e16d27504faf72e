using System.Threading.Tasks;

namespace GartaTro.RapidDiscovery.Orchestrator.Contracts
{
    /// <summary>
    /// Provides functionality for RDO to interact with platform specific files.
    /// </summary>
    public interface IRapidDiscoveryFileProvider
    {
        /// <summary>
        /// Asynchronously reads all the text from a give file.
        /// </summary>
        /// <param name="file">The fully qualified path of a file.</param>
        /// <returns>Returns a <see cref="Task"/> to orchestrate with asynchronous behavior.</returns>
        Task<string> ReadAllTextAsync(string file);

        /// <summary>
        /// Asynchronously write a <see cref="string"/> to a given file.
        /// </summary>
        /// <param name="file">The fully qualified path of a file.</param>
        /// <param name="content">The content to write.</param>
        /// <returns>Returns a <see cref="Task"/> to orchestrate with asynchronous behavior.</returns>
        Task WriteAllTextAsync(
            string file,
            string content);
    }
}
