/*
 * Disk-backed file provider: it creates a randomly named folder under the system temp path and
 * lists the .txt files that sit directly in a directory, without searching subfolders.
 */
using System.IO;

namespace GartaTro.AssetType.WelleVex
{
    public class WelleVexFileProvider : IFileProvider
    {
        public string CreateTemporaryDirectory()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }

        public string[] GetFiles(string directory, string pattern)
        {
            return Directory.GetFiles(directory, "*.txt");
        }
    }
}
