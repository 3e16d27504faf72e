// Per-extension totals of a path and the totals of the known extension categories (documents,
// images, ...). Extensions are counted in lower case, so ".JPG" and ".jpg" are one; files without an
// extension count under "". Not thread-safe on its own: Collection updates it under its lock.
using System.Collections.Generic;
using System.Linq;
using GartaTro.AssetType.Dossier.Orchestrator.Interfaces;
using GartaTro.AssetType.Dossier.Orchestrator.Models;

namespace GartaTro.Assettype.Dossier.Orchestrator.Data
{
    public class FileExtensionTable : IFileExtensionTable
    {
        private static readonly Dictionary<string, string> KnownCategories = new Dictionary<string, string[]>
        {
            { "Documents", new[] { ".doc", ".docx", ".pdf", ".txt", ".rtf", ".odt", ".xls", ".xlsx", ".ppt", ".pptx", ".csv" } },
            { "Images", new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff" } },
            { "Audio", new[] { ".mp3", ".wav", ".wma", ".aac", ".flac" } },
            { "Video", new[] { ".mp4", ".mov", ".avi", ".wmv", ".mkv", ".mpeg", ".mpg" } },
            { "Archives", new[] { ".zip", ".rar", ".7z", ".cab", ".gz", ".tar", ".bz2" } },
            { "Databases", new[] { ".mdf", ".ldf", ".ndf", ".bak", ".mdb", ".accdb", ".db" } },
            { "Virtual Machines", new[] { ".vmdk", ".vhd", ".vhdx", ".vdi" } },
            { "Email", new[] { ".pst", ".ost", ".msg", ".eml" } },
            { "Executables", new[] { ".exe", ".dll", ".msi", ".sys" } }
        }.SelectMany(category => category.Value.Select(extension => new { extension, category.Key }))
         .ToDictionary(pair => pair.extension, pair => pair.Key);

        private readonly Dictionary<string, FileExtension> _extensions = new Dictionary<string, FileExtension>();

        private readonly Dictionary<string, KnownFileExtensionCategory> _categories = new Dictionary<string, KnownFileExtensionCategory>();

        public void ProcessFileExtension(string extension, long length, bool compressedOrEncrypted)
        {
            extension = (extension ?? string.Empty).ToLowerInvariant();
            if (!_extensions.TryGetValue(extension, out var fileExtension))
            {
                _extensions.Add(extension, fileExtension = new FileExtension(extension));
            }

            fileExtension.AddFile(length, compressedOrEncrypted);

            if (KnownCategories.TryGetValue(extension, out var categoryName))
            {
                if (!_categories.TryGetValue(categoryName, out var category))
                {
                    _categories.Add(categoryName, category = new KnownFileExtensionCategory(categoryName));
                }

                category.AddFile(length, compressedOrEncrypted);
            }
        }

        /// <summary>
        /// Largest total size first.
        /// </summary>
        public ICollection<FileExtension> GetSortedCollectionBySize()
        {
            return _extensions.Values.OrderByDescending(extension => extension.TotalSizeOfFiles).ToList();
        }

        /// <summary>
        /// Largest total size first; only categories that have files.
        /// </summary>
        public ICollection<KnownFileExtensionCategory> GetSortedKnownCollectionsBySize()
        {
            return _categories.Values.OrderByDescending(category => category.TotalSizeOfFiles).ToList();
        }
    }
}
