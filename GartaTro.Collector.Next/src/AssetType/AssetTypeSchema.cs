/*
 * Contract schema of an asset type: its config and information classes, plus the gather and query
 * operations it offers.
 */
using System;
using System.Collections.Generic;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json;

namespace GartaTro.Collector.Next.AssetType
{
    public class AssetTypeSchema : IAssetTypeSchema
    {
        public Type ConfigClass { get; set; }
        public Type InformationClass { get; set; }

        /// <summary>
        /// The items are interfaces, so each JSON item goes through a converter bound to the
        /// concrete AssetTypeGatherSchema. QueryTypes does the same with AssetTypeQuerySchema.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(ConcreteTypeConverter<AssetTypeGatherSchema>))]
        public IEnumerable<IAssetTypeGatherSchema> GatherTypes { get; set; }

        [JsonProperty(ItemConverterType = typeof(ConcreteTypeConverter<AssetTypeQuerySchema>))]
        public IEnumerable<IAssetTypeQuerySchema> QueryTypes { get; set; }

        public AssetTypeSchema()
        {
        }
    }
}
