/*
 * Presents one file of a package as its own read-only stream, reading at most that file's manifest
 * length from a shared source stream. When a key is given, every byte read goes into an
 * HMAC-SHA256. Once the last byte is consumed, the result is compared with the file's base64
 * integrity value, and any difference throws IokitReaderException. With a null key the stream only
 * limits how much is read. Seeking, writing and Begin/End reads are not supported, and Close is
 * empty, so the shared source stays open after each wrapper is disposed.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;

namespace VALDAFEN.App.IoKitAnalysis
{
    /// <summary>
    /// This reads a specific file from the manifest and computes the HMAC for the file as it reads
    /// </summary>
    public class ManifestFileStream : Stream
    {
        public readonly SiokitManifest Manifest;
        public readonly ManifestFile File;
        public readonly byte[] HmacKey;
        private readonly Stream _stream;
        private readonly ITrace _logger;
        /// <summary>
        /// Counts the bytes consumed so far; it also serves as Position and decides when the HMAC
        /// is checked.
        /// </summary>
        private long _bytesRead;
        private long _length;
        /// <summary>
        /// Expected MAC decoded from the manifest integrity string; it stays null when no key was
        /// given.
        /// </summary>
        private readonly byte[] _compare;
        private readonly HMac _hmac;
        private readonly byte[] _hmacResult;

        public ManifestFileStream(ITrace logger, Stream stream, SiokitManifest manifest, ManifestFile manifestFile,
            byte[] key)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            if (manifest == null)
            {
                throw new ArgumentNullException(nameof(manifest));
            }

            if (manifestFile == null)
            {
                throw new ArgumentNullException(nameof(manifestFile));
            }

            // Integrity must be present even without a key, although it is only decoded when a key
            // is supplied.
            if (manifestFile.integrity == null)
            {
                logger.Error("NULL manifest file integrity for file: " + manifestFile.fileName);
                throw new IokitReaderException("NULL manifest file integrity.");
            }

            // A zero or negative length is rejected, so reaching the end of a file always means at
            // least one byte was consumed.
            if (manifestFile.length <= 0)
            {
                logger.Error("Invalid manifest file length for file: " + manifestFile.fileName);
                throw new IokitReaderException("Invalid manifest file length.");
            }

            if (manifestFile.offset < 0)
            {
                logger.Error("Invalid manifest file offset for file: " + manifestFile.fileName);
                throw new IokitReaderException("Invalid manifest file offset.");
            }

            this._logger = logger;
            this._stream = stream;
            this.Manifest = manifest;
            this.File = manifestFile;
            this.HmacKey = key;
            this._length = File.length;


            // Without a key, _hmac, _compare and _hmacResult stay null, and every read path skips
            // hashing.
            if (HmacKey != null)
            {
                // Convert.FromBase64String throws FormatException for malformed base64, and that
                // exception is not wrapped here.
                this._compare = Convert.FromBase64String(manifestFile.integrity);
                this._hmac = new HMac(new Sha256Digest());
                _hmac.Init(new KeyParameter(HmacKey));
                // For SHA-256 the MAC size is 32 bytes, so the integrity value must decode to
                // exactly 32 bytes. This also keeps the index-by-index comparison in FinalizeHmac
                // within range.
                if (_compare.Length != _hmac.GetMacSize())
                {
                    _logger.Error("HMAC in manifest file does not match expected binary length for file: " +
                                  manifestFile.fileName);
                    throw new IokitReaderException("HMAC in manifest file does not match expected binary length.");
                }

                this._hmacResult = new byte[_compare.Length];
            }
        }

        public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback,
            object state)
        {
            throw new NotImplementedException("BeginRead is not supported");
        }

        public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback,
            object state)
        {
            throw new NotImplementedException("Stream is readonly");
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override void Flush()
        {
        }

        public override bool CanTimeout
        {
            get { return _stream.CanTimeout; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        /// <summary>
        /// Left empty so that disposing this wrapper after each file does not close the source
        /// stream that the next file is read from.
        /// </summary>
        public override void Close()
        {
        }

        /// <summary>
        /// DoFinal writes the MAC into _hmacResult and resets the HMAC. The bytes are then compared
        /// one by one, and the first differing index is logged before throwing.
        /// </summary>
        private void FinalizeHmac()
        {
            if (_hmac == null)
            {
                return; // no hmac set.
            }

            _hmac.DoFinal(_hmacResult, 0);
            for (int i = 0; i < _hmacResult.Length; ++i)
            {
                if (_hmacResult[i] != this._compare[i])
                {
                    this._logger.Error($"HMAC mismatch at byte index {i}");
                    throw new IokitReaderException("HMAC does not match.");
                }
            }
        }

        /// <summary>
        /// Copies only the bytes left in this file, so the next file's data stays unread in the
        /// source; e.g. a length of 10000 with 4000 already read copies 6000. The MAC is finalized
        /// after the loop, even if the source ended early.
        /// </summary>
        public override Task CopyToAsync(Stream destination, int bufferSize, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                byte[] buf = new byte[bufferSize];
                // read no more than the bytes remaining in this file so the next file's data
                // stays in the stream. MemoryStreams don't define length by default.
                var remainingBytes = _length - _bytesRead;
                while (remainingBytes > 0)
                {
                    var bytesRead = _stream.Read(buf, 0, (int) Math.Min(buf.Length, remainingBytes));
                    if (bytesRead <= 0)
                    {
                        break; // no more stuff -- broken stream file
                    }

                    if (_hmac != null)
                    {
                        _hmac.BlockUpdate(buf, 0, bytesRead);
                    }

                    destination.Write(buf, 0, bytesRead);

                    remainingBytes -= bytesRead;
                    _bytesRead += bytesRead;
                }

                if (_hmac != null)
                {
                    this.FinalizeHmac();
                }
            }, cancellationToken);
        }

        public override int EndRead(IAsyncResult asyncResult)
        {
            throw new NotImplementedException("BeginRead is not supported");
        }

        public override void EndWrite(IAsyncResult asyncResult)
        {
            throw new NotImplementedException("Stream is readonly");
        }

        public override long Length
        {
            get { return this._length; }
        }

        public override long Position
        {
            get { return this._bytesRead; }
            // Position can only be read; the package loop reads it to work out how many bytes of
            // the file remain to skip.
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Clamps count to what remains; e.g. a length of 100 with 90 read and a count of 4096
        /// gives a count of 10. At the end, count becomes 0 and the call returns 0. The HMAC is
        /// compared only when the total reaches the length exactly, so a caller that stops early
        /// never triggers the check.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (count + _bytesRead > _length)
            {
                count = (int) (_length - this._bytesRead);
            }

            var bytesRead = _stream.Read(buffer, offset, count);

            if (bytesRead > 0)
            {
                if (this._hmac != null)
                {
                    this._hmac.BlockUpdate(buffer, offset, bytesRead);
                }

                _bytesRead += bytesRead;

                // Check to see if we've reached the end of the stream.
                if (_bytesRead == this._length)
                {
                    if (this._hmac != null)
                    {
                        FinalizeHmac();
                    }
                }
            }

            return bytesRead;
        }

        /// <summary>
        /// Same logic as Read, run on a thread-pool task with a synchronous read of the source
        /// stream.
        /// </summary>
        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                if (count + _bytesRead > _length)
                {
                    count = (int) (_length - this._bytesRead);
                }

                var bytesRead = _stream.Read(buffer, offset, count);

                if (bytesRead > 0)
                {
                    if (this._hmac != null)
                    {
                        this._hmac.BlockUpdate(buffer, offset, bytesRead);
                    }

                    _bytesRead += bytesRead;

                    // Check to see if we've reached the end of the stream.
                    if (_hmac != null && _bytesRead == this._length)
                    {
                        FinalizeHmac();
                    }
                }

                return bytesRead;
            }, cancellationToken);
        }

        /// <summary>
        /// At the end it returns -1 without touching the source, so no byte of the following file
        /// is consumed.
        /// </summary>
        public override int ReadByte()
        {
            if (this._bytesRead == this._length)
            {
                return -1;
            }

            var result = _stream.ReadByte();
            if (result >= 0)
            {
                if (this._hmac != null)
                {
                    this._hmac.Update((byte) (result));
                }

                ++_bytesRead;

                // Check to see if we've reached the end of the stream.
                if (_hmac != null && _bytesRead == this._length)
                {
                    FinalizeHmac();
                }
            }

            return result;
        }

        /// <summary>
        /// Read timeouts pass straight through to the source stream.
        /// </summary>
        public override int ReadTimeout
        {
            get { return _stream.ReadTimeout; }
            set { _stream.ReadTimeout = value; }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotImplementedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotImplementedException("Stream is readonly");
        }

        public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            throw new NotImplementedException("Stream is readonly");
        }

        public override void WriteByte(byte value)
        {
            throw new NotImplementedException("Stream is readonly");
        }

        public override int WriteTimeout
        {
            get { throw new NotImplementedException("Stream is readonly"); }
            set { throw new NotImplementedException("Stream is readonly"); }
        }

        public override void SetLength(long value)
        {
            throw new NotImplementedException("Stream is readonly");
        }
    }
}
