/*
 * Wraps file-system work behind async methods: saving objects as JSON or XML, reading them back,
 * deleting, appending text, checking existence and gzip compression. Save picks the format from a
 * parameter, while GetData detects it from the first non-blank character, so either format written
 * by Save reads back without naming the format. A string payload or result skips serialization in
 * both directions. Blocking file calls run inside Task.Run, and the copy loops check the
 * cancellation token between chunks. Save, GetData and Delete log any failure with the path and
 * then rethrow it.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using System.IO.Compression;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.SyvoVel.BusinessObjects;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace GartaTro.SyvoVel.Facades.Impl
{
    public class FileSystemFacade : IFileSystemFacade
    {
        // decent default sizes
        private const int ReadBufferSize = 8192;      // 8 KB
        /// <summary>
        /// ReadBufferSize is used as the chunk length for the copy loops: 8192 bytes when
        /// compressing or decompressing, and 8192 characters in AppendTextFile. WriteBufferSize
        /// sets the output stream buffers.
        /// </summary>
        private const int WriteBufferSize = 65536;    // 64 KB

        private readonly ITrace _logger;

        public FileSystemFacade(ITrace logger)
        {
            // The injected trace is wrapped with this class's name, and all error logging below
            // goes through that wrapper.
            _logger = new ContextLogger(logger, nameof(FileSystemFacade));
        }

        /// <summary>
        /// The core save routine.  Writes Object T to the passed path in XML or JSON format.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="payload"></param>
        /// <param name="fileAttributes"></param>
        /// <param name="encoding"></param>
        /// <param name="serializationFormat"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task Save<T>(
            string filePath,
            T payload,
            CancellationToken cancellationToken,
            FileAttributes? fileAttributes = null,
            Encoding encoding = null,
            SerializationFormat serializationFormat = SerializationFormat.Json) where T : class
        {
            // Validation errors thrown inside this block are caught as well, so they are logged
            // together with the path before they are rethrown to the caller.
            try
            {
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    throw new ArgumentException("Invalid value for filePath", nameof(filePath));
                }

                // An existing file marked Hidden is refused before any directory is created or any
                // data is written, so that file is left untouched.
                if (File.Exists(filePath) && File.GetAttributes(filePath).HasFlag(FileAttributes.Hidden))
                {
                    throw new UnauthorizedAccessException("The file your trying to save already exists and is set to FileAttributes.Hidden. Remove the attribute or delete the file.");
                }

                if (payload == null)
                {
                    throw new ArgumentException("Invalid value for payload", nameof(payload));
                }

                // When no encoding is given, UTF-8 is used for both the JSON and the XML writers.
                Encoding docEncoding = encoding ?? Encoding.UTF8;

                // A bare file name such as "report.json" yields an empty directory, so no
                // directory is created and the file is written relative to the current directory;
                // a null result from a root path is folded into the same empty case.
                string directoryPath = Path.GetDirectoryName(filePath) ?? string.Empty;

                if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                // Only Xml selects XML output; Json and any other enum value fall through to JSON.
                switch (serializationFormat)
                {
                    case SerializationFormat.Xml:
                        await SaveAsXml(filePath, payload, cancellationToken, docEncoding);
                        break;

                    case SerializationFormat.Json:
                    default:
                        await SaveAsJson(filePath, payload, cancellationToken, docEncoding);
                        break;
                }

                // The requested attributes are OR-ed onto the attributes the file has after it is
                // written, so existing flags are kept and none are cleared; this happens only
                // after a successful write.
                if (fileAttributes.HasValue)
                {
                    File.SetAttributes(filePath, File.GetAttributes(filePath) | fileAttributes.Value);
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error saving file to {filePath}.", ex);

                throw;
            }
        }

        /// <summary>
        /// Reads the whole file, using UTF-8 unless told otherwise. It returns the raw text when T
        /// is string, parses JSON when the trimmed text starts with "{" or "[", and otherwise
        /// deserializes it as XML.
        /// </summary>
        public async Task<T> GetData<T>(string filePath, CancellationToken cancellationToken, Encoding encoding = null) where T : class
        {
            try
            {
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    throw new ArgumentException("Invalid value for filePath", nameof(filePath));
                }

                return await Task.Run(() =>
                {
                    string json = File.ReadAllText(filePath, encoding ?? Encoding.UTF8);

                    // The string case returns the text exactly as read, including leading and
                    // trailing whitespace; only the deserialization paths use the trimmed copy.
                    if (typeof(T) == typeof(string))
                    {
                        return json as T;
                    }

                    string trimmedData = json.Trim();

                    // For example, "  [1,2]\n" trims to "[1,2]" and goes to Json.NET, while
                    // "<Report>…" goes to the XML branch. An empty or whitespace-only file also
                    // lands in the XML branch.
                    if (trimmedData.StartsWith("{") || trimmedData.StartsWith("["))
                    {
                        return JsonConvert.DeserializeObject<T>(trimmedData);
                    }

                    using (TextReader reader = new StringReader(trimmedData))
                    using (XmlTextReader xmlReader = new XmlTextReader(reader))
                    {
                        // With no resolver, the reader does not fetch external DTDs or entities
                        // that the document refers to.
                        xmlReader.XmlResolver = null;

                        XmlSerializer serializer = new XmlSerializer(typeof(T));

                        return (T)serializer.Deserialize(xmlReader);
                    }
                }, cancellationToken);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error getting file from {filePath}.", ex);

                throw;
            }
        }

        public async Task Delete(string filePath, CancellationToken cancellationToken)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    throw new ArgumentException("Invalid value for filePath", nameof(filePath));
                }

                // A path that does not exist makes Delete return quietly; only the delete itself
                // runs on the thread pool.
                if (!await FileExists(filePath, cancellationToken))
                {
                    return;
                }

                await Task.Run(() =>
                {
                    File.Delete(filePath);
                }, cancellationToken);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error deleting file from {filePath}.", ex);

                throw;
            }
        }

        /// <summary>
        /// Appends Text to a File.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileAttributes"></param>
        /// <param name="payload"></param>
        /// <returns></returns>
        public async Task AppendText(string filePath, string payload, CancellationToken cancellationToken, FileAttributes? fileAttributes = null)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException("Invalid value for filePath", nameof(filePath));
            }

            if (payload == null)
            {
                throw new ArgumentException("Invalid value for payload", nameof(payload));
            }

            string directoryPath = Path.GetDirectoryName(filePath) ?? string.Empty;

            if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            // The two-argument StreamWriter opens in append mode, creating the file if it is
            // missing, so the directory created above is enough for a first write.
            await Task.Run(() =>
            {
                // Create StreamWriter with Append mode to add text at the end of the file
                using (StreamWriter sw = new StreamWriter(filePath, true))
                {
                    sw.Write(payload);
                }
            }, cancellationToken);

            // As in Save, attributes are added to the existing ones after the write and never
            // removed.
            if (fileAttributes.HasValue)
            {
                File.SetAttributes(filePath, File.GetAttributes(filePath) | fileAttributes.Value);
            }
        }

        public async Task AppendTextFile(
            string filePath,
            string textFilePath,
            CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException("Invalid value for filePath", nameof(filePath));
            }

            if (string.IsNullOrWhiteSpace(textFilePath))
            {
                throw new ArgumentException("Invalid value for textFilePath", nameof(textFilePath));
            }

            // Unlike AppendText, both files must already exist; neither is created here.
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException($"The file {filePath} does not exist.");
            }

            if (!File.Exists(textFilePath))
            {
                throw new FileNotFoundException($"The file {textFilePath} does not exist.");
            }

            await Task.Run(async () =>
            {
                // The reader may switch encoding if the source file starts with a byte-order mark;
                // the writer always appends UTF-8.
                using (var reader = new StreamReader(textFilePath, Encoding.UTF8, true, ReadBufferSize))
                using (var writer = new StreamWriter(filePath, append: true, Encoding.UTF8, WriteBufferSize))
                {
                    var buffer = new char[ReadBufferSize];
                    int bytesRead;

                    // Cancellation is checked after each chunk has been read and before it is
                    // written, so a cancel stops the copy at the next chunk boundary and leaves
                    // the target holding only the chunks written so far.
                    while ((bytesRead = await reader.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        await writer.WriteAsync(buffer, 0, bytesRead);
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// File.Exists returns false for null, empty or inaccessible paths instead of throwing, so
        /// this method does no argument checks of its own.
        /// </summary>
        public async Task<bool> FileExists(string filePath, CancellationToken cancellationToken)
        {
            return await Task.Run(() =>
            {
                return File.Exists(filePath);
            }, cancellationToken);
        }

        /// <summary>
        /// Compresses file at sourceFilePath to targetFilePath
        /// </summary>
        /// <param name="sourceFilePath"></param>
        /// <param name="targetFilePath"></param>
        /// <returns></returns>
        public async Task Compress(string sourceFilePath, string targetFilePath, CancellationToken cancellationToken)
        {
            // The source is read into an 8 KB byte buffer, and each read is written through the
            // gzip stream until a read returns 0.
            byte[] buffer = new byte[ReadBufferSize];

            // Disposing the GZipStream also disposes the target FileStream it wraps, which
            // finalizes the gzip data. FileMode.Create overwrites an existing target, and
            // FileShare.None keeps other handles off both files while the copy runs.
            using (GZipStream compressedStream = new GZipStream(
                                                                    new FileStream(
                                                                        targetFilePath,
                                                                        FileMode.Create,
                                                                        FileAccess.ReadWrite,
                                                                        FileShare.None,
                                                                        WriteBufferSize),
                                                                        CompressionMode.Compress))
            using (FileStream sourceStream = new FileStream(
                                                            sourceFilePath,
                                                            FileMode.Open,
                                                            FileAccess.Read,
                                                            FileShare.None,
                                                            ReadBufferSize))
            {
                while (true)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    int bytesRead = await sourceStream.ReadAsync(buffer, 0, ReadBufferSize, cancellationToken);

                    if (bytesRead < 0) throw new InvalidOperationException("Unexpected end of stream.");
                    // A zero-byte read marks the end of the source; an empty source therefore
                    // produces a gzip file with no content.
                    if (bytesRead == 0) break;

                    // write into gzip stream
                    await compressedStream.WriteAsync(buffer, 0, bytesRead, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Mirrors Compress: the gzip source is inflated in 8 KB chunks into a target that is
        /// created or overwritten, with cancellation checked before each read.
        /// </summary>
        public async Task Decompress(string sourceFilePath, string targetFilePath, CancellationToken cancellationToken)
        {
            byte[] buffer = new byte[ReadBufferSize];

            using (var sourceStream = new GZipStream(
                new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read, FileShare.None, ReadBufferSize),
                CompressionMode.Decompress))
            using (var targetStream = new FileStream(targetFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, WriteBufferSize))
            {
                while (true)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    int bytesRead = await sourceStream.ReadAsync(buffer, 0, ReadBufferSize, cancellationToken);

                    if (bytesRead < 0) throw new InvalidOperationException("Unexpected end of stream.");
                    if (bytesRead == 0) break;
                    await targetStream.WriteAsync(buffer, 0, bytesRead, cancellationToken);
                }
            }
        }

        #region private methods

        /// <summary>
        /// Writes a string payload verbatim. Any other payload is serialized as indented JSON,
        /// overwriting the file.
        /// </summary>
        private static async Task SaveAsJson<T>(
            string filePath,
            T payload,
            CancellationToken cancellationToken,
            Encoding encoding)
        {
            await Task.Run(async () =>
            {
                // The string check uses the generic type T, not the runtime type, so a string
                // passed through Save with T as string is written raw. If T is some other
                // reference type that happens to hold a string, the value is serialized as a JSON
                // string literal in quotes.
                if (await TryWriteString(filePath, payload, encoding)) return;

                // Null properties are left out of the output, so reading the file back leaves
                // those members at their defaults.
                var serializerSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
                string documentString = JsonConvert.SerializeObject(payload, Newtonsoft.Json.Formatting.Indented, serializerSettings);

                File.WriteAllText(filePath, documentString, encoding);
            }, cancellationToken);
        }

        private static async Task SaveAsXml<T>(
            string filePath,
            T payload,
            CancellationToken cancellationToken,
            Encoding encoding)
        {
            await Task.Run(async () =>
            {
                if (await TryWriteString(filePath, payload, encoding)) return;

                var namespaces = new XmlSerializerNamespaces();
                // Registering an empty prefix for the empty namespace stops XmlSerializer from
                // adding its default xsi and xsd declarations to the root element.
                namespaces.Add(string.Empty, string.Empty);

                var xmlWriterSettings = new XmlWriterSettings() { Encoding = encoding, Indent = true };

                using (XmlWriter writer = XmlWriter.Create(filePath, xmlWriterSettings))
                {
                    var documentSerializer = new XmlSerializer(typeof(T));
                    documentSerializer.Serialize(writer, payload, namespaces);
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Returns false without touching the file unless T is string. Otherwise it overwrites the
        /// file with the payload text in the given encoding and returns true, which tells the
        /// caller to skip serialization.
        /// </summary>
        private static async Task<bool> TryWriteString<T>(string filePath, T payload, Encoding encoding)
        {
            if (typeof(T) != typeof(string)) return false;

            using (StreamWriter writer = new StreamWriter(filePath, false, encoding))
            {
                await writer.WriteAsync(payload as string);
            }
            return true;
        }

        #endregion
    }
}
