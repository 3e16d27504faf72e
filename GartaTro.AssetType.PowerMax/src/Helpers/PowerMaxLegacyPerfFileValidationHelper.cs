/*
 * Narrows a list of legacy performance files to those recorded for one array.
 * GetValidPowerMaxLegacyPerfFiles first unpacks any .gz inputs beside themselves and rescans the
 * folder. It then reads only the first 128 bytes of each .ttp or .btp file through ReadIntoBuffer
 * and compares the ID from ParseTtp or ParseBtp with the selected ID. Both parsers return an empty
 * string rather than throwing when no ID is found.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.IO.Compression;
using System.IO;

namespace GartaTro.AssetType.PowerMax.Helpers
{
    public static class PowerMaxLegacyPerfFileValidationHelper
    {
        /// <summary>
        /// Other extensions are skipped silently, and the result keeps input or directory order.
        /// </summary>
        public static List<string> GetValidPowerMaxLegacyPerfFiles(List<string> filePaths, string folderPath, string SelectedSymId)
        {
            List<string> gzFiles = filePaths.FindAll(filePath => Path.GetExtension(filePath).ToLower() == ".gz");

            if (gzFiles.Any()) //one or more .gz files
            {
                // unzip the files
                foreach (var gzFile in gzFiles)
                {
                    DecompressGzFiles(gzFile);
                }

                // set the zipped selection back to the original list for further filtering
                filePaths = GetFilesInDirectory(folderPath, new[] { ".ttp", ".btp" }, "*");
            }

            // go through the files
            // get the sym id
            // compare to selectedSymId
            // keep if matches, otherwise, discard

            var symIdFileNames = new List<string>();

            foreach (var filePath in filePaths)
            {
                if (Path.GetExtension(filePath).ToLower() == ".ttp")
                {
                    var symID = ParseTtp(filePath);
                    // String.Equals is ordinal and case-sensitive here and for .btp files below.
                    if (String.Equals(symID, SelectedSymId))
                        symIdFileNames.Add(filePath);
                }
                else if (Path.GetExtension(filePath).ToLower() == ".btp")
                {
                    var symID = ParseBtp(filePath);
                    if (string.Equals(symID, SelectedSymId))
                        symIdFileNames.Add(filePath);
                }
            }
                    
            return symIdFileNames;
        }

        private static void DecompressGzFiles(string filePath)
        {
            FileInfo fileToDecompress = new FileInfo(filePath);
            using (FileStream originalFileStream = fileToDecompress.OpenRead())
            {
                string currentFileName = fileToDecompress.FullName;
                // The output path is the full path minus its last extension, so data.ttp.gz
                // becomes data.ttp; File.Create overwrites an existing file and the .gz stays in
                // place.
                using (FileStream decompressedFileStream = File.Create(currentFileName.Remove(currentFileName.Length - fileToDecompress.Extension.Length)))
                {
                    using (GZipStream decompressionStream = new GZipStream(originalFileStream, CompressionMode.Decompress))
                    {
                        decompressionStream.CopyTo(decompressedFileStream);
                    }
                }
            }
        }

        public static string ParseTtp(string filePath)
        {
            string SYMID = String.Empty;

            //get first 128 bytes
            var buffer = ReadIntoBuffer(filePath);
            string stringBuf = Encoding.ASCII.GetString(buffer);

            string subString = "<Symmetrix: ";
            var index = stringBuf.IndexOf(subString, 0);

            //substring not found
            if (index == -1)
                return SYMID;

            // Looks for the closing '>' only inside the 128-byte window; "<Symmetrix: 000123>"
            // yields 000123, and with no '>' the result stays empty.
            for (var i = index + subString.Length; i < stringBuf.Length; i++)
            {
                if (stringBuf[i] == '>')
                {
                    SYMID = stringBuf.Substring(index + subString.Length, i - (index + subString.Length));
                    break;
                }
            }

            return SYMID; 
        }

        public static string ParseBtp(string filePath)
        { 
            string SYMID = String.Empty;
            // Byte marker that must appear exactly and in order just before the length byte of the
            // ID field.
            byte[] sampleA = { 0x09, 0x00, 0x00, 0x00, 0x53, 0x00, 0x79, 0x00, 0x6D, 0x00, 0x6D, 0x00, 0x65, 0x00, 0x74, 0x00, 0x72, 0x00, 0x69, 0x00, 0x78, 0x00 };

            //size = 128 bytes
            var buff = ReadIntoBuffer(filePath);


            int skip = 0;
            int i = 0;
            bool flag = false;

            // skip counts consecutive bytes that match sampleA and resets on a mismatch; after a
            // full match i points just past the marker.
            while (i < buff.Length)
            {

                if (buff[i] == sampleA[skip])
                {
                    skip++;
                    i++;
                    if (skip == sampleA.Length)
                    {
                        flag = true;
                        break ;
                    }
                    continue;
                }
                
                if (skip == 0)
                    i++;
                skip = 0;
            }

            if (flag && i < buff.Length)
            {
                var offset = i;
                var count = (int)buff[offset];

                
                // count is one byte (0–255), and this keeps the last character read inside the
                // buffer; for example, offset 40 and count 12 read bytes 44, 46 … 66.
                if (count != 0 && offset + 4 + (count - 1) * 2 < buff.Length)
                {
                    byte[] buildByte = new byte[count];
                    //value starts at offset + 4
                    //then each other byte has the value we are looking for, continue to "value" length
                    for (int j = 0; j < count; j++)
                    {
                        buildByte[j] = buff[(j * 2) + offset + 4];
                    }

                    SYMID = Encoding.ASCII.GetString(buildByte);
                }

                
            }
            return SYMID;
        }

        //read first 128 bytes
        private static byte[] ReadIntoBuffer(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            var buffer = new byte[128];

            using (FileStream fsSource = fileInfo.OpenRead())
            {
                // In a file shorter than 128 bytes, the rest of the buffer stays zero and is
                // scanned like data.
                fsSource.Read(buffer, 0, 128);
            }

            return buffer;
        }

        private static List<string> GetFilesInDirectory(string path, string[] fileTypes, string filePrefix)
        {
            // Extensions are compared exactly and case-sensitively; the second test allows
            // two-part entries such as .tar.gz, and an empty entry would accept every file.
            return Directory.GetFiles(path, $"{filePrefix}.*", SearchOption.TopDirectoryOnly).Where(s => fileTypes.Contains(Path.GetExtension(s)) || fileTypes.Contains(Path.GetExtension(Path.GetFileNameWithoutExtension(s)) + Path.GetExtension(s)) || fileTypes.Contains("")).ToList();
        }

    }
}
