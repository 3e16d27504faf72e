/*
 * Exposes the decompressed bytes of a zlib stream that starts at the wrapped stream's current
 * position and runs to its end. Decompression goes through a BouncyCastle ZInputStream into a
 * 4096-byte buffer, and ReadByte hands those bytes out one at a time, refilling the buffer when it
 * runs dry. Only byte-wise reading is supported: the stream cannot seek and reports no length or
 * position. A caller such as a Utf8Reader wraps an instance and pulls characters from it byte by
 * byte.
 */
using System;
using System.IO;
using Org.BouncyCastle.Utilities.Zlib;

namespace VALDAFEN.App.IoKitAnalysis
{
    #region Class Iokit1BinaryPayloadReader

    /// <summary>
    /// Read a stream which is a zlib compressed stream starting at the current position in the passed Stream and
    /// ends at the end of the Stream.
    /// </summary>
    public class Iokit1BinaryPayloadReader : Stream, IDisposable
    {
        #region Internal Objects

        /// <summary>
        /// Holds one chunk of decompressed output; _pos is the index of the next byte to return and
        /// _remaining is how many unread bytes are left in it.
        /// </summary>
        private readonly byte[] _buffer = new byte[4096];

        /// <summary>
        /// The decompressor consumes compressed bytes from this stream starting at its current
        /// position, so the caller must leave it at the first byte of the zlib data.
        /// </summary>
        public readonly Stream UnderlyingStream;
        /// <summary>
        /// ZInputStream expects standard zlib framing, which is a two-byte header, deflate data and
        /// an Adler-32 trailer, not a raw deflate or gzip stream.
        /// </summary>
        private readonly ZInputStream _decompressor;

        private int _pos;
        private int _remaining;

        #endregion // Internal Objects


        public Iokit1BinaryPayloadReader(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            this.UnderlyingStream = stream;

            this._decompressor = new ZInputStream(this.UnderlyingStream);
        }

        private long Adler32(long adler, byte[] buf, int index, int len)
        {
            if (buf == null)
            {
                return 1L;
            }

            long s1 = adler & 0xffffL;
            long s2 = (adler >> 16) & 0xffffL;
            int k;

            while (len > 0)
            {
                k = len < 5552 ? len : 5552;
                len -= k;
                while (k >= 16)
                {
                    s1 += buf[index++] & 0xffL; s2 += s1;
                    s1 += buf[index++] & 0xffL; s2 += s1;
                    s1 += buf[index++] & 0xffL; s2 += s1;
                    s1 += buf[index++] & 0xffL; s2 += s1;
                    s1 += buf[index++] & 0xffL; s2 += s1;
                    s1 += buf[index++] & 0xffL; s2 += s1;
                    s1 += buf[index++] & 0xffL; s2 += s1;
                    s1 += buf[index++] & 0xffL; s2 += s1;
                    s1 += buf[index++] & 0xffL; s2 += s1;
                    s1 += buf[index++] & 0xffL; s2 += s1;
                    s1 += buf[index++] & 0xffL; s2 += s1;
                    s1 += buf[index++] & 0xffL; s2 += s1;
                    s1 += buf[index++] & 0xffL; s2 += s1;
                    s1 += buf[index++] & 0xffL; s2 += s1;
                    s1 += buf[index++] & 0xffL; s2 += s1;
                    s1 += buf[index++] & 0xffL; s2 += s1;

                    k -= 16;
                }
                if (k != 0)
                {
                    do
                    {
                        s1 += buf[index++] & 0xffL; s2 += s1;
                    }
                    while (--k != 0);
                }

                s1 %= 0xfff1L;
                s2 %= 0xfff1L;
            }

            return (s2 << 16) | s1;
        }

        #region Overriden Method and Property Implementations

        public override bool CanRead { get { return true; } }
        public override bool CanWrite { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

        /// <summary>
        /// Closing goes through the decompressor rather than through UnderlyingStream directly.
        /// </summary>
        public override void Close()
        {
            this._decompressor.Close();
        }

        /// <summary>
        /// Because the class lists IDisposable again, a using block on this type maps to this
        /// public method; base.Dispose then runs Stream's own disposal, which in .NET routes
        /// through the overridden Close.
        /// </summary>
        public new void Dispose()
        {
            this._decompressor.Dispose();
            base.Dispose();
        }

        public override void Flush()
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotImplementedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Say a refill returns 100 bytes: that call returns _buffer[0] and leaves _pos at 1 and
        /// _remaining at 99, the next 99 calls are served from the buffer, and the 101st call
        /// refills it.
        /// </summary>
        public override int ReadByte()
        {
            if (this._remaining > 0)
            {
                byte value = this._buffer[this._pos++];
                this._remaining -= 1;

                return value;
            }

            // The buffer is empty here, so the next chunk is written from index 0.
            this._pos = 0;

            try
            {
                // The decompressor may return fewer bytes than requested; a result of zero or less
                // is treated as the end of the decompressed data.
                this._remaining = this._decompressor.Read(this._buffer, 0, this._buffer.Length);
                if (this._remaining <= 0) // end of stream
                {
                    return -1;
                }

                byte value = this._buffer[this._pos++];
                this._remaining -= 1;

                return value;
            }
            catch (Exception ex)
            {
                // Any failure during the refill, such as corrupt compressed input, reaches callers
                // only as an IokitReaderException with the original as its inner exception.
                throw new IokitReaderException("ZLIB decompression exception", ex);
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotImplementedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotImplementedException();
        }

        public override void WriteByte(byte value)
        {
            throw new NotImplementedException();
        }

        #endregion // Overriden Method and Property Implementations
    }

    #endregion // Class Iokit1BinaryPayloadReader
}
