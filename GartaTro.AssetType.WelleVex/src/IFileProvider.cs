/*
 * Creates scratch directories and lists files for the adaptor's download and parse steps.
 */
namespace GartaTro.AssetType.WelleVex
{
    public interface IFileProvider
    {
        string CreateTemporaryDirectory();
        string[] GetFiles(string directory, string pattern);
    }
}
