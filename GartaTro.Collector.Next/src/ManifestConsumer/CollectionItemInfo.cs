/*
 * Copies one manifest entry's file metadata into a flat, read-only item record with one property
 * per entry field; a null entry yields null strings and attributes, Compressible false and Size 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.ManifestConsumer
{
    public class CollectionItemInfo : ICollectionItemInfo
    {
        public String Id { get; }
        public String Uuid { get; }
        public String Name { get; }
        public String TargetFolder { get; }
        public String LocalFileName { get; }
        public String Type { get; }
        public String Format { get; }
        public String Encoding { get; }
        public Boolean Compressible { get; }
        public Int64 Size { get; }
        public IDictionary<String, String> Attributes { get; }

        public CollectionItemInfo(IManifestEntryInformation entry)
        {
            Id = entry?.InstanceId;
            Uuid = entry?.Uuid;
            Name = entry?.Name;
            LocalFileName = entry?.LocalFileName;
            Type = entry?.FileType;
            Format = entry?.FileFormat;
            Encoding = entry?.FileEncoding;
            // A null entry or a missing value counts as not compressible.
            Compressible = entry?.IsCompressible ?? false;
            Attributes = entry?.Attributes;
            TargetFolder = entry?.TargetFolder;
            // Size falls back to 0 when unknown, so a zero size does not by itself mean an empty
            // file.
            Size = entry?.Size ?? 0;
        }
    }
}
