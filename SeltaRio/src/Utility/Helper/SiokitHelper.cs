/*
 * Extension methods for file names and folders: forcing an extension, replacing or checking
 * disallowed characters, probing a folder for write access, and picking a file name not yet taken
 * in a folder.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace SeltaRio.Utility.Helper
{
    public static class SiokitHelper
    {
        #region Public methods
        public static string GuaranteeExtension(this string str, string extension)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }

            // Trimming runs before the check, and the check is case-sensitive, so "a.CSV" with
            // ".csv" becomes "a.CSV.csv".
            str = str.Trim();

            if (!str.EndsWith(extension))
            {
                str += extension;
            }

            return str;
        }

        public static string SanitizeFileName(this string filename, string replacementString = "_")
        {
            var invalidChars = new[]
            {
                '#', '%', '&', '{', '}', '\\', '/', '<', '>', '*', '?', '.', '$', '!', '\'', '\"', ':', '@', '|'
            };

            // Splitting on these characters and rejoining swaps each one for the trimmed
            // replacement, so "a/b.txt" becomes "a_b_txt"; the dot is in the set, so extensions
            // are flattened too.
            return string.Join(replacementString.Trim(), filename.Split(invalidChars));
        }

        public static bool IsValidFilename(this string filename)
        {
            return !string.IsNullOrEmpty(filename) && Regex.Match(filename, @"^[\w\-. ]+$").Success;
        }

        public static bool UserHasWriteAccess(this DirectoryInfo directory)
        {
            if (!directory.Exists)
                return false;

            try
            {
                // Buffer size 1 and DeleteOnClose make a throwaway probe file that is removed on
                // dispose; any exception counts as no write access.
                using (var file = File.Create(Path.Combine(directory.FullName, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
                {
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public static string GetUniqueFileName(this string fileName, string filePath)
        {
            var uniqueName = string.Empty;

            // Each file that is exported should have a unique name, if the same name exists a "_x" is passed to the file name (Where {x} is an increment)
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                var name = Path.GetFileNameWithoutExtension(fileName);
                var ext = Path.GetExtension(fileName);
                var path = Path.Combine(filePath, name + ext);

                var nameIncrement = 1;
                while (File.Exists(path))
                {
                    // Suffixes go on the original base name, so with report.xlsx and report_1.xlsx
                    // present the result is report_2.xlsx; only the name, not the full path, is
                    // returned.
                    path = Path.Combine(filePath, string.Format("{0}_{1}{2}", name, nameIncrement++, ext));
                }

                uniqueName = Path.GetFileName(path);
            }

            return uniqueName;
        }
        #endregion Public methods
    }
}
