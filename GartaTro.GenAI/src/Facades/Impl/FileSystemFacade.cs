/*
 * Wraps synchronous System.IO calls behind the task-returning IFileSystemFacade. All work finishes
 * before the method returns, so the returned task is already completed.
 */
using System.IO;
using System.Threading.Tasks;
using GartaTro.GenAI.Facades;

namespace GartaTro.GenAI.Facades.Impl
{
    public class FileSystemFacade : IFileSystemFacade
    {
        public bool FileExists(string filePath) => File.Exists(filePath);
        public Task Delete(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            return Task.CompletedTask;
        }
        /// <summary>
        /// File.ReadAllText runs before Task.FromResult, so an I/O error throws from the call
        /// itself rather than from awaiting the task.
        /// </summary>
        public Task<string> ReadAllText(string filePath) => Task.FromResult(File.ReadAllText(filePath));
        public Task WriteAllText(string filePath, string contents)
        {
            System.IO.File.WriteAllText(filePath, contents);
            return Task.CompletedTask;
        }
    }
}
