/*
 * Selects, from a list of uploaded performance files, those whose embedded ID equals a chosen
 * SymID. When any input ends in .gz, each is first decompressed beside itself, and the input list
 * is replaced by a scan of the folder for .ttp and .btp files. Each candidate's first 128 bytes
 * are then read. A .ttp header is searched as ASCII text for a tagged ID, and a .btp header for a
 * fixed byte pattern followed by a length-prefixed ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace GartaTro.AssetType.PowerMax.Helpers
{
    public static class PowerMaxLegacyPerfFileValidationHelper
    {
        /// <summary>
        /// Finds the list of Valid ttp and btp files for the selected SymID from the uploaded files
        /// </summary> 
        public static List<string> GetValidPowerMaxLegacyPerfFiles(List<string> filePaths, string folderPath, string SelectedSymId)
        {
            // Extension checks lowercase the name, so .GZ also counts.
            var gzFiles = filePaths.FindAll(filePath => Path.GetExtension(filePath).ToLower() == ".gz");

            if (gzFiles.Any())
            {
                foreach (string gzFile in gzFiles)
                {
                    DecompressGzFiles(gzFile);
                }

                // After decompression the caller's list is discarded and the folder's top-level
                // .ttp and .btp files are used instead, including any that were never compressed.
                string[] filetypes = new string[] { ".ttp", ".btp" };

                // Get the decompressed list of files
                filePaths = GetFilesInDirectory(folderPath, filetypes, "*");
            }

            List<string> ValidPerfiles = new List<string>();

            foreach (var filePath in filePaths)
            {
                if (Path.GetExtension(filePath).ToLower() == ".ttp")
                {
                    // string.Equals is ordinal and case-sensitive; a file with no recognisable ID
                    // yields an empty string and so matches only an empty selection.
                    if (string.Equals(ParseTtp(filePath), SelectedSymId))
                    {
                        ValidPerfiles.Add(filePath);
                    }
                }
                else if (Path.GetExtension(filePath).ToLower() == ".btp")
                {
                    if (string.Equals(ParseBtp(filePath), SelectedSymId))
                    {
                        ValidPerfiles.Add(filePath);
                    }
                }
            }

            return ValidPerfiles;
        }

        /// <summary>
        /// De-compresses the given .gz file
        /// </summary> 
        private static void DecompressGzFiles(string filePath)
        {
            var fileToDecompress = new FileInfo(filePath);

            using (FileStream originalFileStream = fileToDecompress.OpenRead())
            {
                string currentFileName = fileToDecompress.FullName;
                // Drops only the last extension, so a.ttp.gz becomes a.ttp in the same folder;
                // File.Create overwrites any file already there.
                string newFileName = currentFileName.Remove(currentFileName.Length - fileToDecompress.Extension.Length);

                using (FileStream decompressedFileStream = File.Create(newFileName))
                {
                    using (GZipStream decompressionStream = new GZipStream(originalFileStream, CompressionMode.Decompress))
                    {
                        decompressionStream.CopyTo(decompressedFileStream);
                    }
                }
            }
        }

        /// <summary>
        /// Parses the given .ttp file and returns the SymID
        /// </summary>
        public static string ParseTtp(string filePath)
        {
            string symId = string.Empty;

            var data = ReadIntoBuffer(filePath);

            // Only the first 128 bytes are searched, so the tag must start and close within them.
            string header = Encoding.ASCII.GetString(data);

            const string stringToFind = "<Symmetrix: ";

            // look for the string, starting at the pos given
            int index = header.IndexOf(stringToFind, 0);

            if (index == -1) // not found
            {
                return symId;
            }

            var startIndex = index + stringToFind.Length;

            // Takes everything up to the first '>' after the tag, e.g. "<Symmetrix: 000123>" gives
            // "000123"; with no '>' the result stays empty.
            for (int i = startIndex; i < header.Length; i++)
            {
                if (header[i] == '>')
                {
                    symId = header.Substring(startIndex, i - startIndex);
                    break;
                }
            }

            return symId;
        }

        /// <summary>
        /// Parses the given .btp file and returns the SymID
        /// </summary>
        public static string ParseBtp(string filePath)
        {
            string symId = string.Empty;

            // Byte pattern that precedes the ID in a .btp header.
            byte[] SymmetrixStr = { 0x09, 0x00, 0x00, 0x00, 0x53, 0x00, 0x79, 0x00, 0x6D, 0x00, 0x6D, 0x00, 0x65, 0x00, 0x74, 0x00, 0x72, 0x00, 0x69, 0x00, 0x78, 0x00 };

            var data = ReadIntoBuffer(filePath);

            int SymmetrixStartPos = 0, i = 0;
            bool found = false;

            while (i < data.Length)
            {
                // On a match i advances; on a mismatch partway through, the pattern index resets
                // without advancing i, so the same byte is retried against the pattern's first
                // byte.
                if (data[i] == SymmetrixStr[SymmetrixStartPos])
                {
                    SymmetrixStartPos++;
                    i++;

                    if (SymmetrixStartPos == SymmetrixStr.Length)
                    {
                        found = true;
                        break;
                    }
                }
                else
                {
                    if (SymmetrixStartPos == 0)
                        i++;
                    SymmetrixStartPos = 0;
                }
            }

            // If we found the "Symmetrix" string, then lets calculate where the SymID is.
            if (found && i < data.Length)
            {
                // i now points just past the pattern, at the byte holding the ID length.
                var foundPos = i;

                var symIdLength = data[foundPos];

                // Characters sit every second byte starting four bytes after the length byte; e.g.
                // length 12 at position 50 reads 54, 56, ... 76, and 76 must be below the buffer
                // length.
                if (symIdLength != 0 && ((symIdLength - 1) * 2) + foundPos + 4 < data.Length)
                {
                    var serialNum = new byte[symIdLength];

                    for (i = 0; i < symIdLength; i++)
                    {
                        serialNum[i] = data[(i * 2) + foundPos + 4];
                    }

                    symId = System.Text.Encoding.ASCII.GetString(serialNum);
                }
            }

            return symId;
        }

        private static byte[] ReadIntoBuffer(string filePath)
        {
            FileInfo f = new FileInfo(filePath);

            // If the file is shorter than 128 bytes, the rest of the buffer stays zero.
            byte[] buffer = new byte[128];

            using (FileStream stream = f.OpenRead())
            {
                stream.Read(buffer, 0, 128);
            }

            return buffer;
        }

        private static List<string> GetFilesInDirectory(string path, string[] fileTypes, string filePrefix)
        {
            // A filePrefix of "*" gives "*.*"; keeps files whose last extension, or last two
            // combined, is listed (case-sensitively), or every file when the list contains an
            // empty string.
            return Directory.GetFiles(path, $"{filePrefix}.*", SearchOption.TopDirectoryOnly)
                .Where(s => fileTypes.Contains(Path.GetExtension(s)) ||
                            fileTypes.Contains(Path.GetExtension(Path.GetFileNameWithoutExtension(s)) + Path.GetExtension(s)) ||
                            fileTypes.Contains("")).ToList();
        }
    }
}
