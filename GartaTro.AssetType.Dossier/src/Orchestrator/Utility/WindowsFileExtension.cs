// The extension of a file name as Windows reads it: from the last dot on, dot included (".txt"); ""
// when the name has none or ends in a dot.
using GartaTro.AssetType.Dossier.Orchestrator.Interfaces;

namespace GartaTro.AssetType.Dossier.Orchestrator.Utility
{
    public class WindowsFileExtension : IFileExtension
    {
        public static string GetExtension(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }

            int dot = name.LastIndexOf('.');
            if (dot < 0 || dot == name.Length - 1)
            {
                return string.Empty;
            }

            return name.Substring(dot);
        }

        string IFileExtension.GetExtension(string name) => GetExtension(name);
    }
}
