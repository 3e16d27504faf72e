/*
 * Task-returning file operations that SavedSettingsModel uses to test, read, write and delete the
 * settings file; only FileExists is synchronous.
 */
using System.Threading.Tasks;

namespace GartaTro.GenAI.Facades
{
    public interface IFileSystemFacade
    {
        bool FileExists(string filePath);
        Task Delete(string filePath);
        Task<string> ReadAllText(string filePath);
        Task WriteAllText(string filePath, string contents);
    }
}
