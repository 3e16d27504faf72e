/*
 * Mutable description of one query operation: its type name, the options class it accepts and its
 * result class.
 */
using System;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.AssetType
{
    public class AssetTypeQuerySchema: IAssetTypeQuerySchema
    {
        public string QueryType { get; set; }

        public Type OptionsClass { get; set; }

        public Type ResultClass { get; set; }

        public AssetTypeQuerySchema()
        {
        }
    }
}
