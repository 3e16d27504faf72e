using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Orchestrator;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Next.Manifest
{

    /// <summary>
    /// This class abstracts the file to be gathered. It can be a temporary file, a file in memory, or an actual local file in the disk.
    /// </summary>
    public abstract class ManifestEntryBase : RuntimeObjectBase, IManifestEntry
    {
        private readonly string _fileName;
        private string _targetFolder;

        /// <summary>
        /// The method to get the content of the file to be stored in the wrapper.
        /// </summary>
        /// <returns></returns>
        public abstract Task<Stream> GetContentAsStreamAsync();

        /// <summary>
        /// constructor for this landmark. The file name can be the same name as the actual file, or can be translated as whatever we need in the target wrapper
        /// </summary>
        /// <param name="sourceInstance">object of the asset that is gathering/attaching this file to the wrapper</param>
        /// <param name="fileName">name of the file that will be expected when accessing the wrapper</param>
        /// <param name="fileType">type of file attached</param>
        /// <param name="fileEncoding">encoding of the file</param>
        /// <param name="fileFormat">described format</param>
        /// <param name="isCompressible">if we need to compress the file while storing it in the wrapper</param>
        protected ManifestEntryBase(IAssetAdaptorInformation sourceInstance, 
            string fileName, string fileType, string fileEncoding, string fileFormat, bool isCompressible) : 
            this(sourceInstance, fileName, new EntryDataType(fileType, fileEncoding, fileFormat, isCompressible))
        {

        }

        /// <summary>
        /// constructor for this landmark. The file name can be the same name as the actual file, or can be translated as whatever we need in the target wrapper
        /// </summary>
        /// <param name="sourceInstance">object of the asset that is gathering/attaching this file to the wrapper</param>
        /// <param name="fileName">name of the file that will be expected when accessing the wrapper</param>
        protected ManifestEntryBase(IAssetAdaptorInformation sourceInstance, string fileName, IEntryDataType dataType) : base("ManifestEntry", fileName)
        {
            // Name and the target path are built from this, so a null file name is rejected up
            // front.
            Enforce.NotNull(fileName, nameof(fileName));
            SourceInstance = sourceInstance;
            _fileName = fileName;
            // Without a data type, the extension is used as both type name and format, encoding is
            // "Unknown" and the entry counts as compressible; for "data.csv" that gives type
            // ".csv", format ".csv".
            DataType = dataType ?? new EntryDataType(Path.GetExtension(fileName), "Unknown", Path.GetExtension(fileName), true);
            Attributes = new Dictionary<string, string>();
            _targetFolder = string.Empty;
            // Only AssetAdaptorBase sources carry a parent tracer; for any other source, or a null
            // one, the logger starts without a parent.
            var trace = sourceInstance as AssetAdaptorBase;
            Trace = new ContextLogger(trace?.Trace, $"ManifestEntry {Name}");
            Trace.Debug("New manifest entry entry created");
        }
        /// <summary>
        /// object of the asset that is gathering/attaching this file to the wrapper
        /// </summary>
        public IAssetAdaptorInformation SourceInstance { get; }

        /// <ineritdoc />
        public string Name => Path.Combine(_targetFolder ?? "", _fileName).Replace('\\', '/');

        /// <ineritdoc />
        [Obsolete("use DataType.TypeName instead")] 
        public string FileType => DataType.TypeName;

        /// <ineritdoc />
        [Obsolete("use DataType.TypeEncoding instead")]
        public string FileEncoding =>DataType.TypeEncoding;

        /// <ineritdoc />
        [Obsolete("use DataType.TypeFormat instead")] 
        public string FileFormat => DataType.TypeFormat;

        /// <ineritdoc />
        [Obsolete("use DataType.IsCompressible instead")]
        public bool IsCompressible => DataType.IsCompressible;
        
        /// <summary>
        /// Contextual tracer
        /// </summary>
        protected ITrace Trace { get;  }

        /// <summary>
        /// Adds a stream to the Manifest entry
        /// </summary>
        /// <param name="content">a stream that will be read </param>
        /// <exception cref="System.IO.FileNotFoundException">When the fileName is not found</exception>
        /// <exception cref="ObjectDisposedException">Archive was disposed before being able to perform the operation</exception>

        public virtual async Task AddContent(Stream content)
        {
            Enforce.NotNull(content, nameof(content));
            Trace.Debug("adding stream content");
            using (var targetStream = await GetContentAsStreamAsync())
            {
                // Appends rather than overwrites, so repeated AddContent calls build the content
                // up in call order.
                targetStream.Seek(0, SeekOrigin.End); // <- add at the end
                // Non-seekable streams are copied from their current position, so content already
                // read from them is lost.
                if (content.CanSeek)
                    content.Seek(0, SeekOrigin.Begin); // go to firt byte
                await content.CopyToAsync(targetStream);
            }
        }

        /// <summary>
        /// Adds an array of bytes to the Manifest entry
        /// </summary>
        /// <param name="content">a byte array to be added to the wrapper</param>
        /// <exception cref="System.IO.FileNotFoundException">When the fileName is not found</exception>
        /// <exception cref="InvalidOperationException">The Archive is opened in a non-write mode</exception>
        /// <exception cref="ObjectDisposedException">Archive was disposed before being able to perform the operation</exception>
        public virtual async Task AddContent(byte[] content)
        {
            Enforce.NotNull(content, nameof(content));
            Trace.Debug($"adding {content.Length} bytes");
            using (var targetStream = await GetContentAsStreamAsync())
            {
                // Same append rule as the stream overload.
                targetStream.Seek(0, SeekOrigin.End); // <- add at the end
                await targetStream.WriteAsync(content, 0, content.Length);
            }
        }

        /// <inheritdoc />
        public virtual async Task AddContent(string content)
        {
            Enforce.NotNull(content, nameof(content));
            // Strings are always stored as UTF-8 bytes, whatever DataType.TypeEncoding says.
            await AddContent(System.Text.Encoding.UTF8.GetBytes(content));
        }

        /// <inheritdoc />
        public virtual async Task AddContent(JToken content)
        {
            Enforce.NotNull(content, nameof(content));
            await AddContent(content.ToString());
        }

        /// <inheritdoc />
        public virtual async Task AddContent(XElement content)
        {
            Enforce.NotNull(content, nameof(content));
            await AddContent(content.ToString());
        }

        /// <inheritdoc />
        public virtual long Size
        {
            get
            {
                // Entries without a backing file, or whose file is gone, report zero size rather
                // than throwing.
                if (this.LocalFileName == null || !File.Exists(this.LocalFileName)) return 0;
                return new FileInfo(this.LocalFileName).Length;
            }
        }

        /// <inheritdoc />
        public virtual string LocalFileName => null;

        /// <inheritdoc />
        public async Task<string> GetContentAsStringAsync(CancellationToken cancellationToken)
        {
            using (var stream = await this.GetContentAsStreamAsync())
            {
                // Rewinds the stream because an implementation may hand it back at a position
                // other than the start.
                stream.Position = 0;
                // StreamReader detects a byte order mark and otherwise reads UTF-8, matching what
                // AddContent(string) writes.
                using (var reader = new StreamReader(stream))
                {
                    return await reader.ReadToEndAsync();
                }
            }
        }

        /// <inheritdoc />
        public async Task<byte[]> GetContentAsBinaryAsync(CancellationToken cancellationToken)
        {
            using (var stream = await this.GetContentAsStreamAsync())
            {
                stream.Position = 0;
                using (var ms = new MemoryStream())
                {
                    await stream.CopyToAsync(ms, 4096, cancellationToken);
                    return ms.ToArray();
                }
            }
        }

        /// <inheritdoc />
        public async Task<JToken> GetContentAsJsonAsync(CancellationToken cancellationToken)
        {
            using (var stream = await this.GetContentAsStreamAsync())
            {
                stream.Position = 0;
                using (var reader = new StreamReader(stream))
                {
                    return await JToken.ReadFromAsync(new Newtonsoft.Json.JsonTextReader(reader), cancellationToken);
                }
            }
        }

        /// <inheritdoc />
        public async Task<XElement> GetContentAsXmlAsync(CancellationToken cancellationToken)
        {
            // Reads the whole content as text first, so large entries are held fully in memory
            // while parsing.
            return XElement.Parse(await GetContentAsStringAsync(cancellationToken));
        }

        /// <inheritdoc />
        public string TargetFolder
        {
            // Name joins this folder and the file name with forward slashes; with folder
            // "logs/app" and file "a.txt" Name is "logs/app/a.txt".
            get => _targetFolder;
            set
            {
                Trace.Debug("setting target folder for this item: "+value);
                _targetFolder = value;
            } 
        }

        /// <inheritdoc />
        public IDictionary<string, string> Attributes { get; }

        public IEntryDataType DataType { get; }

        /// <summary>
        /// Writes the full content to a file on disk, creating missing parent folders first.
        /// FileMode.Create replaces any existing file at that path.
        /// </summary>
        public async Task SaveAs(string targetFilePath, CancellationToken cancellationToken, SaveOption option = SaveOption.Overwrite)
        {
            Enforce.NotNull(targetFilePath, nameof(targetFilePath));
            Trace.Debug("Saving content to: "+ targetFilePath);
            // A bare file name has an empty directory part, so the current directory is used.
            var directoryName = Path.GetDirectoryName(targetFilePath);
            Directory.CreateDirectory(string.IsNullOrEmpty(directoryName) ? "." : directoryName);
            // Overwrite truncates an existing file, Append writes after its end, and None never
            // replaces it.
            var fileMode = option == SaveOption.Overwrite ? FileMode.Create : option == SaveOption.Append ? FileMode.Append : FileMode.CreateNew;
            using (var destinationStream = new FileStream(targetFilePath, fileMode, FileAccess.Write, FileShare.None, 4096, FileOptions.Asynchronous | FileOptions.SequentialScan))
            using (var content= await GetContentAsStreamAsync())
                await content.CopyToAsync(destinationStream, 4096, cancellationToken);
        }
    }
}
