/*
 * Declares how a Siokit manifest is built: set its asset type, and add content from a file path,
 * an open stream, or an existing manifest entry.
 */
using System.IO;
using System.Threading.Tasks;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Siokit.Common.Models;

namespace GartaTro.Collector.Siokit.Common.SiokitCommon
{
    public interface ISiokitManifest
    {
        void SetAssetType(string assetType);
        void AddFileToManifest(string filename, string manifestFilename, string manifestType, CompressionOption compressionOption);
        void AddStreamToManifest(Stream stream, string manifestFilename, string manifestType, CompressionOption compressionOption);
        /// <summary>
        /// Only this way of adding an entry returns a Task; the other additions are synchronous.
        /// </summary>
        Task AddManifestEntryToManifestAsync(IManifestEntryConsumable manifestEntry);
    }
}
