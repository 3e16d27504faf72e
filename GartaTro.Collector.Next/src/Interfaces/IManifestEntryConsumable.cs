/*
 * Read side of a manifest entry. Its content can be fetched as a stream, string, byte array, JSON
 * token or XML element, or saved to a file path, and every call is async.
 */
using Newtonsoft.Json.Linq;
using System.IO;
using System.Xml.Linq;
using System.Threading.Tasks;
namespace GartaTro.Collector.Next.Interfaces
{
    /// <summary>
    /// An interface to describe an object that can be measured and retrieved by where it originated.
    /// </summary>
    public interface IManifestEntryConsumable : IManifestEntryInformation, GartaTro.Collector.Common.Interfaces.INextRuntimeObject
    {
        /// <summary>
        /// The only read that takes no cancellation token.
        /// </summary>
        System.Threading.Tasks.Task<Stream> GetContentAsStreamAsync();
        System.Threading.Tasks.Task<string> GetContentAsStringAsync(System.Threading.CancellationToken cancellationToken);
        System.Threading.Tasks.Task<byte[]> GetContentAsBinaryAsync(System.Threading.CancellationToken cancellationToken);
        System.Threading.Tasks.Task<JToken> GetContentAsJsonAsync(System.Threading.CancellationToken cancellationToken);
        System.Threading.Tasks.Task<XElement> GetContentAsXmlAsync(System.Threading.CancellationToken cancellationToken);
        /// <summary>
        /// The option defaults to Overwrite; Append and None are the other SaveOption values.
        /// </summary>
        System.Threading.Tasks.Task SaveAs(string targetFilePath, System.Threading.CancellationToken cancellationToken, SaveOption option = SaveOption.Overwrite);
    }
}
