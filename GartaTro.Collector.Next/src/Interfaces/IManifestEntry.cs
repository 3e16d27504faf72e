/*
 * A manifest entry that can be filled as well as read. AddContent accepts a stream, a byte array
 * or a string, asynchronously.
 */
using static System.Text.Encoding;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IManifestEntry : IManifestEntryConsumable, IManifestEntryInformation, GartaTro.Collector.Common.Interfaces.INextRuntimeObject
    {
        System.Threading.Tasks.Task AddContent(System.IO.Stream content);
        System.Threading.Tasks.Task AddContent(byte[] content);
        System.Threading.Tasks.Task AddContent(string content);
    }
}
