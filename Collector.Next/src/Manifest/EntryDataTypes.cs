using System.IO;
using Collector.Next.Interfaces;

namespace Collector.Next.Manifest
{
    /// <summary>
    /// Each property returns a new instance, so changing a returned object never affects other
    /// callers.
    /// </summary>
    public static class EntryDataTypes
    {
        /// <summary>
        /// Code, c++, cs, etc
        /// </summary>
        public static IEntryDataType Code => new EntryDataType("code", "utf8", "text/plain", true);

        /// <summary>
        /// Web format (html, etc)
        /// </summary>
        public static IEntryDataType Web => new EntryDataType("web", "utf8", "text/plain", true);

        /// <summary>
        /// Text
        /// </summary>
        public static IEntryDataType Text => new EntryDataType("txt", "utf8", "text/plain", true);

        /// <summary>
        /// Log
        /// </summary>
        public static IEntryDataType Log => new EntryDataType("log", "utf8", "text/log", true);

        /// <summary>
        /// Json/Bson in UTF8
        /// </summary>
        public static IEntryDataType Json => new EntryDataType("json", "utf8", "text/json", true);

        /// <summary>
        /// XML in UTF8
        /// </summary>
        public static IEntryDataType Xml => new EntryDataType("xml", "utf8", "text/xml", true);

        /// <summary>
        /// Regular binary (any)
        /// </summary>
        public static IEntryDataType Binary => new EntryDataType("bin", "binary", "binary", true);

        /// <summary>
        /// .tar UNIX archive format (tarball)
        /// </summary>
        public static IEntryDataType Tar => new EntryDataType("tar", "binary", "binary", true);

        /// <summary>
        /// .zip UNIX compression format
        /// </summary>
        public static IEntryDataType Zip => new EntryDataType("zip", "binary", "compressed", false);

        /// <summary>
        /// .gz GNU Zip compression format
        /// </summary>
        public static IEntryDataType Gz => new EntryDataType("gz", "binary", "compressed", false);

        /// <summary>
        /// .tgz or .tar.gz gnu-zipped tarball 
        /// </summary>
        public static IEntryDataType TarGz => new EntryDataType("tgz", "binary", "compressed", false);

        /// <summary>
        /// Creates an IEntryDataInformation from a filename based on its extension
        /// If the extension is unknown, it creates one with unknown data
        /// </summary>
        /// <param name="fileName">File name containing the extension.</param>
        /// <returns></returns>
        public static IEntryDataType FromExtension(string fileName)
        {
            // Throws on a null file name. A name without an extension yields an empty ext, which
            // falls through to the unknown type with an empty TypeName. All dots are removed, so
            // "a.tar.gz" yields "gz".
            var ext = Path.GetExtension(fileName).ToLower().Replace(".", "");
            switch (ext)
            {
                case "cpp":
                case "h":
                case "cs":
                case "ps1":
                case "py":
                case "sh":
                case "bat":
                case "cmd":
                case "js":
                    return Code;

                case "html":
                case "htm":
                case "css":
                    return Web;

                case "txt":
                // ".log" files map to Text, not to Log.
                case "log":
                    return Text;

                case "json":
                    return Json;
                
                case "xml":
                    return Xml;

                case "bin":
                case "dat":
                    return Binary;

                case "zip":
                    return Zip;

                case "gz":
                    return Gz;

                case "tar":
                    return Tar;

                case "tgz":
                    return TarGz;
            }

            // Unknown extensions keep their lowercased extension as the type name and are treated
            // as compressible.
            return new EntryDataType(ext, "unknown", "unknown", true);
        }
    }
}
