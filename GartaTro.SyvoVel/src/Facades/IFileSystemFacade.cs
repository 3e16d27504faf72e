/*
 * Async file operations: appending text, existence checks, saving and reading typed objects,
 * deleting, and compressing or decompressing from a source path to a target path. Every call takes
 * a CancellationToken, so callers can stop long writes or reads.
 */
using System.IO;
using System.Text;
using System.Threading.Tasks;
using GartaTro.SyvoVel.BusinessObjects;

namespace GartaTro.SyvoVel.Facades
{
    public interface IFileSystemFacade
    {
        /// <summary>
        /// fileAttributes is nullable and defaults to null, as in Save.
        /// </summary>
        Task AppendText(
            string filePath,
            string payload,
            System.Threading.CancellationToken cancellationToken,
            FileAttributes? fileAttributes = null);
        /// <summary>
        /// Takes two paths, filePath and textFilePath, unlike AppendText, which takes a payload
        /// string.
        /// </summary>
        Task AppendTextFile(
            string filePath,
            string textFilePath,
            System.Threading.CancellationToken cancellationToken);
        Task<bool> FileExists(
            string filePath,
            System.Threading.CancellationToken cancellationToken);
        /// <summary>
        /// By default the format is Json and no encoding or file attributes are given; T must be a
        /// reference type.
        /// </summary>
        Task Save<T>(
            string filePath,
            T payload,
            System.Threading.CancellationToken cancellationToken,
            FileAttributes? fileAttributes = null,
            Encoding encoding = null,
            SerializationFormat serializationFormat = SerializationFormat.Json) where T : class;

        /// <summary>
        /// GetData takes no SerializationFormat, unlike Save; only an encoding can be passed.
        /// </summary>
        Task<T> GetData<T>(
            string filePath,
            System.Threading.CancellationToken cancellationToken,
            Encoding encoding = null) where T : class;

        Task Delete(
            string filePath,
            System.Threading.CancellationToken cancellationToken);

        Task Compress(
            string sourceFilePath,
            string targetFilePath,
            System.Threading.CancellationToken cancellationToken);

        Task Decompress(
            string sourceFilePath,
            string targetFilePath,
            System.Threading.CancellationToken cancellationToken);
    }
}
