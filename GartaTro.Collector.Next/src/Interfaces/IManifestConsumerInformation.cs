/*
 * Read-only description of a consumer: its type, session, the manifest it consumes, the JSON it
 * was made with, a collection-info document, its warnings and a warnings file name.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IManifestConsumerInformation : GartaTro.Collector.Common.Interfaces.INextRuntimeObject
    {
        IManifestConsumerTypeInformation ConsumerType { get; }
        ICollectorSessionInformation Session { get; }
        IManifestConsumable Manifest { get; }

        // this is the config that the consumer was "made with"
        JObject Information { get; }

        // this is a decorator document to describe operational aspects of the manifest consumer
        ICollectionInfo CollectionInfo();

        /// <summary>
        /// Uses the same AssetAdaptorCollectionWarning type as IAssetAdaptorInformation.Warnings.
        /// </summary>
        IEnumerable<AssetType.AssetAdaptorCollectionWarning> Warnings { get; }
        string WarningsFileName { get; }
    }
}
