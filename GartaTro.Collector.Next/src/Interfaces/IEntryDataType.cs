/*
 * Describes an entry's data type by name, encoding and format, and whether it may be compressed.
 */
using static System.Text.Encoding;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IEntryDataType
    {
        string TypeName { get; }
        string TypeEncoding { get; }
        string TypeFormat { get; }
        bool IsCompressible { get; }
    }
}
