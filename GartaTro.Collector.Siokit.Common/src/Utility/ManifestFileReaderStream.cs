using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Siokit.Common.Models;

namespace GartaTro.Collector.Siokit.Common.Utility
{
    /// <summary>
    /// Reads a manifest file's content. Disposing it disposes the file's stream only when the
    /// file says so (ShouldDisposeStream).
    /// </summary>
    public class ManifestFileReaderStream : Stream
    {
        private readonly Stream _inner;
        private readonly bool _disposeInner;

        private ManifestFileReaderStream(Stream inner, bool disposeInner)
        {
            _inner = inner;
            _disposeInner = disposeInner;
        }

        public static async Task<ManifestFileReaderStream> Create(IManifestFile manifestFile)
        {
            if (manifestFile == null) throw new ArgumentNullException(nameof(manifestFile));
            var stream = await manifestFile.GetStreamAsync();
            return new ManifestFileReaderStream(stream, manifestFile.ShouldDisposeStream());
        }

        public override bool CanRead => _inner.CanRead;
        public override bool CanSeek => _inner.CanSeek;
        public override bool CanWrite => false;
        public override long Length => _inner.Length;
        public override long Position { get => _inner.Position; set => _inner.Position = value; }
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) => _inner.Read(buffer, offset, count);
        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) => _inner.ReadAsync(buffer, offset, count, cancellationToken);
        public override long Seek(long offset, SeekOrigin origin) => _inner.Seek(offset, origin);
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing && _disposeInner)
            {
                _inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
