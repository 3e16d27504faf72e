/*
 * Represents a manifest entry whose collection failed: every member except SourceInstance throws
 * when touched, so anything that reads, writes or saves the entry gets the recorded failure. The
 * constructors keep the source, an optional message and the cause, and GatherException builds the
 * exception each member throws from them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Next.Manifest
{
    public class CollectionError : RuntimeObjectBase, IManifestEntry
    {
        private readonly string _message;
        private readonly Exception _innerException;

        /// <summary>
        /// A cancellation cause is rethrown as is rather than wrapped. A message wraps the cause.
        /// With neither, a generic exception is used.
        /// </summary>
        private Exception GatherException()
        {
            if (_innerException is OperationCanceledException)
                throw _innerException;
            if (_message != null)
                return new Exception(_message, _innerException);
            return _innerException ?? new Exception("Collection Error");
        }

        public CollectionError(IAssetAdaptorInformation source, string message, Exception innerException = null) : base("ManifestEntryError")
        {
            SourceInstance = source;
            _message = message;
            // Only the first inner exception of an AggregateException is kept. For example, a
            // faulted task whose aggregate holds one OperationCanceledException becomes that
            // cancellation, which GatherException then rethrows unwrapped.
            _innerException = innerException is AggregateException ? innerException.InnerException : innerException;
        }

        /// <summary>
        /// With a null message, GatherException returns the cause itself, or the generic exception
        /// if the cause is null too.
        /// </summary>
        public CollectionError(IAssetAdaptorInformation source, Exception innerException) : this(source, null, innerException)
        {
            
        }

        public IAssetAdaptorInformation SourceInstance { get; }

        public string Name => throw GatherException();

        public IEntryDataType DataType => throw GatherException();

        public string FileType => throw GatherException();

        public string FileEncoding => throw GatherException();

        public string FileFormat => throw GatherException();

        public bool IsCompressible => throw GatherException();

        public string TargetFolder
        {
            get => throw GatherException();
            // The setter also throws, so assigning a folder reports the failure as reading does.
            set => throw GatherException();
        }

        public Task<Stream> GetContentAsStreamAsync()
        {
            throw GatherException();
        }

        public Task<string> GetContentAsStringAsync(CancellationToken cancellationToken)
        {
            throw GatherException();
        }

        public Task<byte[]> GetContentAsBinaryAsync(CancellationToken cancellationToken)
        {
            throw GatherException();
        }

        public Task<JToken> GetContentAsJsonAsync(CancellationToken cancellationToken)
        {
            throw GatherException();
        }

        public Task<XElement> GetContentAsXmlAsync(CancellationToken cancellationToken)
        {
            throw GatherException();
        }

        public Task<string> GetSha256Hash(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            throw GatherException();
        }

        public long Size => throw GatherException();
        public string LocalFileName => throw GatherException();
        public IDictionary<string, string> Attributes => throw GatherException();
        /// <summary>
        /// Adding content fails the same way, whether it is given as a stream, bytes or text.
        /// </summary>
        public Task AddContent(Stream content)
        {
            throw GatherException();
        }

        public Task AddContent(byte[] content)
        {
            throw GatherException();
        }

        public Task AddContent(string content)
        {
            throw GatherException();
        }

        /// <summary>
        /// The method throws at the call itself rather than returning a faulted task.
        /// </summary>
        public Task SaveAs(string targetFilePath, CancellationToken cancellationToken, SaveOption option = SaveOption.Overwrite)
        {
            throw GatherException();
        }
    }
}
