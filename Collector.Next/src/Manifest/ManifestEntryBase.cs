/*
 * Base for manifest entries. Subclasses supply GetContentAsStreamAsync, and may override
 * LocalFileName or Size; every read, write and save here goes through that stream. The string,
 * JToken and XElement AddContent overloads turn their input into UTF-8 bytes and end in the
 * byte-array overload, which appends at the end of the stream. The GetContentAs methods rewind the
 * stream and read all of it, and SaveAs copies it to a file. Name joins TargetFolder with the file
 * name using forward slashes, and the type members read through DataType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Collector.Common.Helper;
using Collector.Common.Interfaces;
using Collector.Common.Trace;
using Collector.Next.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Collector.Next.Manifest
{
    /// <summary>
    /// This is the base class for ManifestEntries. It derives from RuntimeObject to include tracing and logging capabilites.
    /// </summary>
    public abstract class ManifestEntryBase : RuntimeObjectBase, IManifestEntry
    {
        private readonly string _fileName;
        private string _targetFolder;


        /// <summary>
        /// fileName must not be null; sourceInstance may be null, in which case the trace has no
        /// parent. With no dataType, the extension including its dot fills both name and format:
        /// "app.log" gives TypeName ".log", TypeFormat ".log", encoding "Unknown".
        /// </summary>
        protected ManifestEntryBase(IAssetAdaptorInformation sourceInstance, string fileName, IEntryDataType dataType) : base("ManifestEntry", fileName)
        {
            Enforce.NotNull(fileName, "fileName");

            SourceInstance = sourceInstance;
            _fileName = fileName;
            DataType = dataType ?? new EntryDataType(Path.GetExtension(fileName), "Unknown", Path.GetExtension(fileName), true); 
            Attributes = new Dictionary<string, string>();
            _targetFolder = string.Empty;

            //set tracing info for this entry. 
            var sourceBase = sourceInstance as AssetType.AssetAdaptorBase;
            // Name is read here, so _fileName and _targetFolder must already be assigned above.
            Trace = new ContextLogger(sourceBase?.Trace, "ManifestEntry " + Name);
            Trace.Debug("New manifest entry entry created");
        }

        protected ManifestEntryBase(IAssetAdaptorInformation sourceInstance, string fileName, string fileType, string fileEncoding, string fileFormat, bool isCompressible)
            : this(sourceInstance, fileName, new EntryDataType(fileType, fileEncoding, fileFormat, isCompressible))
        {
        }

        #region content members

        protected ITrace Trace { get; }

        /// <summary>
        /// The target stream is sought to its end, so the subclass stream must be seekable and
        /// writable. A non-seekable source is copied from wherever its position already is.
        /// </summary>
        public virtual async Task AddContent(Stream content)
        {
            Enforce.NotNull(content, "content");
            Trace.Debug("adding stream content");
            using (var targetStream = await GetContentAsStreamAsync())
            {
                targetStream.Seek(0, SeekOrigin.End);
                if (content.CanSeek)
                {
                    content.Seek(0, SeekOrigin.Begin);
                }
                await content.CopyToAsync(targetStream);
            }
        }

        public virtual async Task AddContent(byte[] content)
        {
            Enforce.NotNull(content, "content");
            Trace.Debug($"adding {content.Length} bytes");
            using (var targetStream = await GetContentAsStreamAsync())
            {
                targetStream.Seek(0, SeekOrigin.End);
                await targetStream.WriteAsync(content, 0, content.Length);
            }
        }

        /// <summary>
        /// Encoding.UTF8.GetBytes writes no byte-order mark, so appended pieces join without stray
        /// marker bytes.
        /// </summary>
        public virtual async Task AddContent(string content)
        {
            Enforce.NotNull(content, "content");
            await AddContent(Encoding.UTF8.GetBytes(content));
        }

        /// <summary>
        /// JToken.ToString produces indented JSON, so the stored text includes line breaks.
        /// </summary>
        public virtual async Task AddContent(JToken content)
        {
            Enforce.NotNull(content, "content");
            await AddContent(content.ToString());
        }

        /// <summary>
        /// Adds the content of an XML element to the entry.
        /// </summary>
        public virtual async Task AddContent(XElement content)
        {
            Enforce.NotNull(content, "content");
            await AddContent(content.ToString());
        }

        /// <summary>
        /// Gets the size in memory or TempFile size of file
        /// </summary>
        public virtual long Size
        {
            // The base LocalFileName is null, so a subclass keeping content elsewhere reports 0
            // unless it overrides Size. SiokitManifest skips entries whose Size is 0.
            get
            {
                if (LocalFileName == null || !File.Exists(LocalFileName)) return 0;
                var fi = new FileInfo(LocalFileName);
                return fi.Length;
            }
        }

        public virtual string LocalFileName => null;

        /// <summary>
        /// Setting Position needs a seekable stream. StreamReader detects a byte-order mark and
        /// otherwise reads UTF-8.
        /// </summary>
        public async Task<string> GetContentAsStringAsync(CancellationToken cancellationToken)
        {
            using (var stream = await GetContentAsStreamAsync())
            {
                stream.Position = 0;
                using (var reader = new StreamReader(stream))
                {
                    return await reader.ReadToEndAsync();
                }
            }
        }

        /// <summary>
        /// Copies in 4096-byte chunks and checks the token between chunks.
        /// </summary>
        public async Task<byte[]> GetContentAsBinaryAsync(CancellationToken cancellationToken)
        {
            using (var stream = await GetContentAsStreamAsync())
            {
                stream.Position = 0;
                using (var ms = new MemoryStream())
                {
                    await stream.CopyToAsync(ms, 4096, cancellationToken);
                    return ms.ToArray();
                }
            }
        }

        public async Task<JToken> GetContentAsJsonAsync(CancellationToken cancellationToken)
        {
            using (var stream = await GetContentAsStreamAsync())
            {
                stream.Position = 0;
                using (var reader = new StreamReader(stream))
                {
                    return await JToken.ReadFromAsync(new JsonTextReader(reader), cancellationToken);
                }
            }
        }

        /// <summary>
        /// The whole content is read as text first; malformed XML makes XElement.Parse throw.
        /// </summary>
        public async Task<XElement> GetContentAsXmlAsync(CancellationToken cancellationToken)
        {
            return XElement.Parse(await GetContentAsStringAsync(cancellationToken));
        }

        #endregion

        #region IManifestEntry implementation

        public IAssetAdaptorInformation SourceInstance { get; }

        /// <summary>
        /// Gets the logical path and filename for the resource on the remote system.
        /// Used as the filename for serialization
        /// </summary>
        public string Name =>  Path.Combine(_targetFolder ?? "", _fileName).Replace('\\', '/');

        public string FileType => (DataType.TypeName);

        public string FileEncoding => (DataType.TypeEncoding);

        public string FileFormat => (DataType.TypeFormat);

        public bool IsCompressible => (DataType.IsCompressible);

        /// <summary>
        /// Changing the folder changes Name, which Manifest.Add uses to detect duplicates.
        /// </summary>
        public string TargetFolder { get { return _targetFolder; }
            set
            {
                Trace.Debug("setting target folder for this item: " + value);
                _targetFolder = value;
            }
        }

        public IDictionary<string, string> Attributes { get; }

        public IEntryDataType DataType { get; }

        /// <summary>
        /// Gets the content as a stream object.
        /// </summary>
        /// <returns></returns>
        public abstract Task<Stream> GetContentAsStreamAsync();

        /// <summary>
        /// The directory is created before the file is opened, so with SaveOption.None an existing
        /// file raises IOException after the directory already exists.
        /// </summary>
        public async Task SaveAs(string targetFilePath, CancellationToken cancellationToken, SaveOption option = SaveOption.Overwrite)
        {
            Enforce.NotNull(targetFilePath, "targetFilePath");
            Trace.Debug("Saving content to: " + targetFilePath);

            // GetDirectoryName returns null for a root path, so "." is used instead.
            // Overwrite truncates an existing file, Append writes after its end, and None never
            // replaces it.
            Directory.CreateDirectory(Path.GetDirectoryName(targetFilePath) ?? ".");
            var fileMode = option == SaveOption.Overwrite ? FileMode.Create : option == SaveOption.Append ? FileMode.Append : FileMode.CreateNew;
            using (var destinationStream = new FileStream(targetFilePath, fileMode, FileAccess.Write, FileShare.None, 4096, FileOptions.Asynchronous | FileOptions.SequentialScan))
            using (var content = await GetContentAsStreamAsync())
            {

                // The content is not rewound here, so this relies on GetContentAsStreamAsync
                // returning a stream positioned at its start.
                await content.CopyToAsync(destinationStream, 4096, cancellationToken);
            }
        }

        #endregion
    }
}
