using System;
using System.ComponentModel;
using System.Reflection;
using GartaTro.AssetType.Dossier.Orchestrator.Misc;

namespace GartaTro.AssetType.Dossier.Orchestrator.Models {
    /// <summary>
    /// BucketOfFilesBySize tracks a count of files with a size up to and including
    /// the MaxFileSize.  This barrows on the inherited members from it's base class FileSummaryCounter.
    /// </summary>
    public class BucketOfFilesBySize : FileSummaryCounters {
        /// <summary>
        /// Init the BucketOfFilesBySize with the maxFileSize this insuring
        /// that all files that are up to this size are counter but in this
        /// bucket.
        /// </summary>
        public BucketOfFilesBySize(long maxFileSize) {
            MaxFileSize = maxFileSize;
        }

        /// <summary>
        /// Upper bound, inclusive, of the file sizes this bucket counts; it is fixed at
        /// construction and has no setter.
        /// </summary>
        public long MaxFileSize {
            get;
        }
    }

    public class FileExtension : FileSummaryCounters {
        public FileExtension(string extension) {
            // A null extension throws at once, so every FileExtension carries a non-null key.
            Extension = extension ?? throw new ArgumentNullException(nameof(extension));
        }

        public string Extension {
            get;
        }
    }

    /// <summary>
    /// These are running totals fed by AddFile; the compressed figures are a subset of the overall
    /// figures.
    /// </summary>
    public class FileSummaryCounters {
        public long NumberOfCompressedFiles {
            get;
            set;
        }

        public long TotalSizeOfCompressedFiles {
            get;
            set;
        }

        public long NumberOfFiles {
            get;
            set;
        }

        public long TotalSizeOfFiles {
            get;
            set;
        }

        /// <summary>
        /// This is integer division and it yields 0 for an empty counter. For example, 10 files
        /// totalling 25 bytes give 2.
        /// </summary>
        public long AverageFileSize => SafeDivide.Divide(TotalSizeOfFiles, NumberOfFiles);

        public void AddFile(long length, bool compressedOrEncrypted) {
            NumberOfFiles++;
            // Every file counts toward the overall totals first. Compressed or encrypted files are
            // also added to the compressed totals, so NumberOfCompressedFiles never exceeds
            // NumberOfFiles when counts come only from here.
            TotalSizeOfFiles += length;
            if (!compressedOrEncrypted) {
                return;
            }

            NumberOfCompressedFiles++;
            TotalSizeOfCompressedFiles += length;
        }
    }

    public class KnownFileExtensionCategory : FileSummaryCounters {
        public KnownFileExtensionCategory(string category) {
            // A null category throws at once, so every category has a name for the report.
            Category = category ?? throw new ArgumentNullException(nameof(category));
        }

        public string Category {
            get;
        }
    }

    public static class EnumExtensionMethods {
        public static string GetEnumDescription(this Enum enumValue) {
            // GetField returns null for a value that is not a named member, such as a combined
            // flags value, and the cast below would then throw.
            var fi = enumValue.GetType().GetField(enumValue.ToString());

            var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Without a Description attribute, the member name is used as text.
            if (attributes.Length > 0)
                return attributes[0].Description;
            else
                return enumValue.ToString();
        }
    }
}
