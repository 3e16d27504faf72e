/*
 * Describes one gathered file in the output: its id, UUID and name, target folder and local file
 * name, type, format and encoding, whether it may be compressed, its size in bytes as a long, and
 * string attributes.
 */
using System.Collections.Generic;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface ICollectionItemInfo
    {
        string Id { get; }
        string Uuid { get; }
        string Name { get; }
        string TargetFolder { get; }
        string LocalFileName { get; }
        string Type { get; }
        string Format { get; }
        string Encoding { get; }
        bool Compressible { get; }
        long Size { get; }
        IDictionary<string, string> Attributes { get; }
    }
}
