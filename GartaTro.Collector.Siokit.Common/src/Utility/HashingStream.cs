using System;
using System.IO;
using System.Security.Cryptography;

namespace GartaTro.Collector.Siokit.Common.Utility
{
    /// <summary>
    /// Write-only pass-through that hashes every byte written to the inner stream. Disposing it
    /// leaves the inner stream open; Position counts the bytes written through it.
    /// </summary>
    public abstract class HashingStream : Stream
    {
        private readonly Stream _inner;
        private readonly IncrementalHash _hash;
        private long _written;

        protected HashingStream(Stream inner, IncrementalHash hash)
        {
            _inner = inner ?? throw new ArgumentNullException(nameof(inner));
            _hash = hash;
        }

        protected byte[] FinalHash()
        {
            return _hash.GetHashAndReset();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _hash.AppendData(buffer, offset, count);
            _inner.Write(buffer, offset, count);
            _written += count;
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => _written;
        public override long Position { get => _written; set => throw new NotSupportedException(); }
        public override void Flush() => _inner.Flush();
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _hash.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// HMAC-SHA256 of the bytes written, keyed with the package's AES key.
    /// </summary>
    public class HmacStream : HashingStream
    {
        public HmacStream(Stream inner, byte[] key) : base(inner, IncrementalHash.CreateHMAC(HashAlgorithmName.SHA256, key))
        {
        }

        public byte[] GetHmac() => FinalHash();
    }

    /// <summary>
    /// SHA-256 of the bytes written.
    /// </summary>
    public class Sha256Stream : HashingStream
    {
        public Sha256Stream(Stream inner) : base(inner, IncrementalHash.CreateHash(HashAlgorithmName.SHA256))
        {
        }

        public byte[] GetFinalHash() => FinalHash();
    }
}
