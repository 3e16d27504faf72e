using System.IO;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.AssetType.PowerStore.Config
{
    /// <summary>
    /// A response body (null when an optional request failed) and whether it was the last page
    /// (false on 206 Partial Content).
    /// </summary>
    public class PowerStoreConnectorPagesResult
    {
        public PowerStoreConnectorPagesResult(Stream stream, bool isComplete)
        {
            Stream = stream;
            IsComplete = isComplete;
        }

        public Stream Stream { get; }
        public bool IsComplete { get; }
    }

    /// <summary>
    /// A saved page as a manifest entry and whether it was the last page.
    /// </summary>
    public class PowerStorePagesResult
    {
        public PowerStorePagesResult(IManifestEntry consumable, bool isComplete)
        {
            Consumable = consumable;
            IsComplete = isComplete;
        }

        public IManifestEntry Consumable { get; }
        public bool IsComplete { get; }
    }
}
