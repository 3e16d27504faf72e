/*
 * Metadata for a manifest entry: the adaptor it came from, its name, data type, file type,
 * encoding and format, compressibility, size, local file name and attributes.
 */
using System.Collections.Generic;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IManifestEntryInformation : GartaTro.Collector.Common.Interfaces.INextRuntimeObject
    {
        IAssetAdaptorInformation SourceInstance { get; }
        string Name { get; }
        IEntryDataType DataType { get; }
        string FileType { get; }     
        string FileEncoding { get; }
        string FileFormat { get; }
        bool IsCompressible { get; }
        /// <summary>
        /// The only settable member, so an entry's folder can be assigned after the entry is built
        /// while everything else stays fixed through this interface.
        /// </summary>
        string TargetFolder { get; set; }
        long Size { get; }
        string LocalFileName { get; }
        IDictionary<string, string> Attributes { get; }
    }
}
