/*
 * Holds a manifest entry's type name, encoding, format and compressibility flag as plain settable
 * values, filled in by the constructor.
 */
using Collector.Next.Interfaces;

namespace Collector.Next.Manifest
{
    public class EntryDataType : IEntryDataType
    {
        public string TypeName { get; set; }
        public string TypeEncoding { get; set; }
        public string TypeFormat { get; set; }
        public bool IsCompressible { get; set; }

        public EntryDataType(string fileTypeName, string fileEncoding, string fileFormat, bool isCompressible)
        {
            TypeName = fileTypeName;
            TypeEncoding = fileEncoding;
            TypeFormat = fileFormat;
            IsCompressible = isCompressible;
        }
    }
}
