/*
 * Describes how an entry's data is typed: a name, a text or binary encoding, a format label and
 * whether the entry may be compressed when stored. A static catalog provides the known types, and
 * FromExtension picks one from a file name's extension.
 */
using System.IO;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.Manifest
{
    public class EntryDataType : IEntryDataType
    {
        public EntryDataType(string fileTypeName, string fileEncoding, string fileFormat, bool isCompressible)
        {
            TypeName = fileTypeName;
            TypeEncoding = fileEncoding;
            TypeFormat = fileFormat;
            IsCompressible = isCompressible;
        }

        public string TypeName { get; set; }
        public string TypeEncoding { get; set; }
        public string TypeFormat { get; set; }
        public bool IsCompressible { get; set; }
    }

    public static class EntryDataTypes
    {
        /// <summary>
        /// Each of these properties builds a new instance on every read, so changing a returned
        /// object's settable properties does not alter later reads.
        /// </summary>
        public static IEntryDataType Code => new EntryDataType("code", "utf8", "text/plain", true);
        public static IEntryDataType Web => new EntryDataType("web", "utf8", "text/plain", true);
        public static IEntryDataType Text => new EntryDataType("txt", "utf8", "text/plain", true);
        public static IEntryDataType Log => new EntryDataType("log", "utf8", "text/log", true);
        public static IEntryDataType Json => new EntryDataType("json", "utf8", "text/json", true);
        public static IEntryDataType Xml => new EntryDataType("xml", "utf8", "text/xml", true);
        public static IEntryDataType Binary => new EntryDataType("bin", "binary", "binary", true);
        public static IEntryDataType Tar => new EntryDataType("tar", "binary", "binary", true);
        /// <summary>
        /// Types whose format is already compressed are marked as not compressible, while plain
        /// binary and tar stay compressible.
        /// </summary>
        public static IEntryDataType Zip => new EntryDataType("zip", "binary", "compressed", false);
        public static IEntryDataType Gz => new EntryDataType("gz", "binary", "compressed", false);
        public static IEntryDataType TarGz => new EntryDataType("tgz", "binary", "compressed", false);
        public static IEntryDataType Siokit => new EntryDataType("siokit", "binary", "compressed", false);

        public static IEntryDataType FromExtension(string fileName)
        {
            // The extension loses its dot and is lower-cased, so "Report.JSON" becomes "json" and
            // matches the Json case; a name with no extension gives an empty string, which falls
            // to the default case.
            var ext = Path.GetExtension(fileName).ToLower().Replace(".","");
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
                // Files ending in "log" map to the Text type here, not to the Log type.
                case "txt":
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
                // Both "siokit" and "iokit" map to the same Siokit type.
                case "siokit":
                case "iokit":
                    return Siokit;
                default:
                    // An unmatched extension becomes its own type name with unknown encoding and
                    // format and stays compressible, so "data.xyz" yields ("xyz", "unknown",
                    // "unknown", true).
                    return new EntryDataType(ext, "unknown", "unknown", true);
            }
        }
    }
}
