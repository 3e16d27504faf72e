/*
 * Represents a manifest entry whose collection failed. It fills the IManifestEntry slot, but every
 * member it defines except SourceInstance throws when touched, so the failure shows up when a
 * consumer reads the entry, not when the entry is created. The constructor stores an optional
 * message and an exception, unwrapping one level of AggregateException. GatherException then
 * builds the exception that each member throws: cancellation passes through unchanged, a message
 * wraps the stored exception, and with neither a generic exception is used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Collector.Common.Helper;
using Collector.Common.Interfaces;
using Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;

namespace Collector.Next.Manifest
{
    public class CollectionError : RuntimeObjectBase, IManifestEntry
    {
        /// <summary>
        /// Optional text; when null, GatherException throws the stored exception itself, or a
        /// generic one if there is none.
        /// </summary>
        private readonly string _message;
        private readonly Exception _innerException;

        /// <summary>
        /// For an AggregateException only its InnerException (the first inner exception) is kept,
        /// so any further inner exceptions are not kept.
        /// </summary>
        public CollectionError(IAssetAdaptorInformation source, string message, Exception innerException = null)
            : base("ManifestEntryError")
        {
            SourceInstance = source;
            _message = message;
            _innerException = innerException is AggregateException ? innerException.InnerException : innerException;
        }

        /// <summary>
        /// With no message, GatherException hands back innerException unchanged, or the generic
        /// "Collection Error" exception if it is null.
        /// </summary>
        public CollectionError(IAssetAdaptorInformation source, Exception innerException) : this(source, null, innerException)
        {
        }

        /// <summary>
        /// Example: message "timeout" with an IOException gives Exception("timeout") whose
        /// InnerException is the IOException; a null message and a null exception give
        /// Exception("Collection Error").
        /// </summary>
        private Exception GatherException()
        {
            // Cancellation is thrown from here instead of being wrapped, so callers that catch
            // OperationCanceledException still recognise it.
            if (_innerException is OperationCanceledException)
                throw _innerException;

            if (_message != null)
                return new Exception(_message, _innerException);

            return _innerException ?? new Exception("Collection Error");
        }

        #region IManifestEntry members

        /// <summary>
        /// The only member that can be read without throwing, so the failed entry can still be tied
        /// to its source.
        /// </summary>
        public IAssetAdaptorInformation SourceInstance { get; }

        /// <summary>
        /// Gets the logical path and filename for the resource on the remote system.
        ///   Used as the filename for serialization
        /// </summary>
        public string Name => throw GatherException();

        /// <summary>
        /// Gets the data type.
        /// </summary>
        public IEntryDataType DataType => throw GatherException();

        /// <summary>
        /// Type of file or data being serialized.
        /// </summary>
        public string FileType => throw GatherException();

        /// <summary>
        /// Encoding of data
        /// </summary>
        public string FileEncoding => throw GatherException();

        /// <summary>
        /// Format of data.
        /// </summary>
        public string FileFormat => throw GatherException();

        public bool IsCompressible => throw GatherException();

        /// <summary>
        /// Both the getter and the setter throw, so even assigning a folder raises the stored
        /// error.
        /// </summary>
        public string TargetFolder
        {
            get { throw GatherException(); }
            set { throw GatherException(); }
        }

        /// <summary>
        /// These methods are not async, so the exception is thrown at the call itself rather than
        /// stored in a faulted task.
        /// </summary>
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

        /// <summary>
        /// Size of content in memory or TempFile size of file
        /// </summary>
        public long Size => throw GatherException();

        public string LocalFileName => throw GatherException();

        public IDictionary<string, string> Attributes => throw GatherException();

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
        /// Nothing is written to disk; the stored error is raised before any file is opened.
        /// </summary>
        public Task SaveAs(string targetFilePath, CancellationToken cancellationToken, SaveOption option = SaveOption.Overwrite)
        {
            throw GatherException();
        }

        #endregion
    }
}
