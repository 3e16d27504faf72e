// Folders the walk does not enter. Windows keeps its own housekeeping in these (restore points,
// recycle bins), which hold no user data to size.
using System;
using System.Collections.Generic;
using System.IO;

namespace GartaTro.AssetType.Dossier.Orchestrator.Utility
{
    public class BlacklistPaths
    {
        public static BlacklistPaths Instance { get; } = new BlacklistPaths();

        private readonly HashSet<string> _folderNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "System Volume Information",
            "$Recycle.Bin",
            "RECYCLER"
        };

        /// <summary>
        /// True when the folder may be walked.
        /// </summary>
        public bool CheckPath(string path)
        {
            return !_folderNames.Contains(Path.GetFileName(path.TrimEnd('\\', '/')));
        }
    }
}
