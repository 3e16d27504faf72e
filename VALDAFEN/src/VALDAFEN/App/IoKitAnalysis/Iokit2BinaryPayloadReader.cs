/*
 * Recovers an encrypted payload from a seekable stream that holds a 256-byte RSA-OAEP-wrapped AES
 * key, then a 16-byte IV, then AES-CBC ciphertext with PKCS7 padding. The calls must come in
 * order. First, DecryptSymmetricKey runs while the stream sits at the payload start; it records
 * that offset and unwraps the key. Next, ValidateHmac rereads from that offset, checks an
 * HMAC-SHA256 keyed with the same AES key, and records the end offset. Last, either
 * ReturnDecryptStreamForPackageFile returns a stream that decrypts on demand, or
 * DecryptAndGetReader decrypts everything into memory and returns a gzip-decompressing stream. All
 * methods share the position of _file, so each seeks before reading.
 */
using GartaTro.Collector.Common.Interfaces;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.IO;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using System;
using System.IO;
using System.IO.Compression;

namespace VALDAFEN.App.IoKitAnalysis
{
    public class Iokit2BinaryPayloadReader
    {
        #region Objects

        private readonly ITrace _logger;
        private readonly IIokitReaderCallback _callback;
        private readonly Stream _file;
        /// <summary>
        /// Null until DecryptSymmetricKey succeeds; the same bytes serve as the HMAC key and the
        /// AES key.
        /// </summary>
        private byte[] _aesKeyBytes = null;
        /// <summary>
        /// Offset of the wrapped key, taken from the stream position when DecryptSymmetricKey runs;
        /// later reads seek relative to it.
        /// </summary>
        private long _binaryPayloadBegin;
        /// <summary>
        /// Set by ValidateHmac and used with _binaryPayloadBegin to size the in-memory buffer in
        /// DecryptAndGetReader.
        /// </summary>
        private long _binaryPayloadEnd;

        #endregion // Objects

        #region Properties

        /// <summary>
        /// Returns the field itself, so a caller that changes the array changes the key used by
        /// later calls.
        /// </summary>
        public byte[] AesKeyBytes
        {
            get {  return _aesKeyBytes; }
        }

        #endregion // Properties

        public Iokit2BinaryPayloadReader(ITrace logger,
                                          IIokitReaderCallback callback,
                                          Stream file)
        {
            if (logger == null) throw new ArgumentNullException("logger");
            if (callback == null) throw new ArgumentNullException("callback");
            if (file == null) throw new ArgumentNullException("file");

            _logger = logger;
            _callback = callback;
            _file = file;

            // Seeking is required because the HMAC check and both decrypt methods return to
            // _binaryPayloadBegin after the key has been read.
            if (!_file.CanSeek) throw new InvalidOperationException("Stream must be seakable for Iokit2BinaryPayloadReader.");
        }

        #region Encryption

        private AsymmetricCipherKeyPair InitializePrivateKey(string privateRsaKeyPem)
        {
            if (privateRsaKeyPem == null) throw new ArgumentNullException("privateRsaKeyPem");

            using (System.IO.StringReader stringReader = new StringReader(privateRsaKeyPem))
            {
                var pemReader = new PemReader(stringReader);
                // A PEM that holds some other object, such as a lone public key, fails this cast
                // with InvalidCastException; a null result passes through to the check in
                // DecryptSymmetricKey.
                AsymmetricCipherKeyPair privKey = (AsymmetricCipherKeyPair)pemReader.ReadObject();

                return privKey;
            }
        }

        /// <summary>
        /// Must be called before ReturnDecryptStreamForPackageFile or DecryptAndGetReader
        /// </summary>
        public void DecryptSymmetricKey(string privateRsaKeyPem)
        {
            AsymmetricCipherKeyPair privKey = this.InitializePrivateKey(privateRsaKeyPem);
            if (privKey == null) throw new InvalidOperationException("Invalid RSA key");

            OaepEncoding oaepEncoding = new OaepEncoding(new RsaEngine());
            oaepEncoding.Init(false, privKey.Private);

            // Recorded before the wrapped key is consumed so that ValidateHmac and the decrypt
            // methods can find the payload start again.
            this._binaryPayloadBegin = this._file.Position;

            int inputBlockSize = oaepEncoding.GetInputBlockSize();
            // The later offset of 256 assumes the wrapped key occupies exactly 256 bytes; any
            // other RSA key size is rejected here.
            if (inputBlockSize != 256) throw new InvalidOperationException("Unexpected cipher block size.");
            byte[] buffer = new byte[inputBlockSize];
            {
                // This code will nicely handle any partial reads
                int bodyBytesToGo = inputBlockSize;
                int bufferIndex = 0;
                while (bodyBytesToGo > 0)
                {
                    int bytesRead = _file.Read(buffer, bufferIndex, bodyBytesToGo);
                    if (bytesRead <= 0)
                    {
                        this._logger.Error("Unexpected end of IOKIT2 file when reading the RSA encrypted AES cipher key.");
                        throw new IokitReaderException("Unexpected end of IOKIT2 file when reading the RSA encrypted AES cipher key.");
                    }
                    bodyBytesToGo -= bytesRead;
                    bufferIndex += bytesRead;
                }
            }
            // OAEP decoding throws if the block was not wrapped for this RSA key; on success the
            // unwrapped bytes become the AES key.
            this._aesKeyBytes = oaepEncoding.ProcessBlock(buffer, 0, inputBlockSize);
        }

        /// <summary>
        /// Read/process through the file to verify the HMAC.
        /// This must be done before DecryptAndGetReader or ReturnDecryptStreamForPackageFile.
        /// </summary>
        public void ValidateHmac(string base64Hmac, int bytesToValidate)
        {
            if (this._aesKeyBytes == null) throw new InvalidOperationException("DecryptSymmetricKey() must be called successfully before ValidateHmac().");
            if (base64Hmac == null)        throw new ArgumentNullException("base64Hmac");

            // Throws FormatException if the header value is not valid base64.
            byte[] hmacBytes = Convert.FromBase64String(base64Hmac);

            HMac hmac = new HMac(new Sha256Digest());
            hmac.Init(new KeyParameter(_aesKeyBytes));
            // For SHA-256 the MAC size is 32 bytes, so a header value of any other length is
            // rejected before the file is read.
            if (hmacBytes.Length != hmac.GetMacSize())
            {
                this._logger.Error("IOKIT2 HMAC in header does not match expected binary length.");
                throw new IokitReaderException("IOKIT2 HMAC does not match.");
            }

            // Reading through the file
            _file.Seek(_binaryPayloadBegin, SeekOrigin.Begin);

            // Also handles a malformed/incomplete encrypted file.
            byte[] buffer = new byte[8192];
            int totalBytesRead = 0;
            while (true)
            {
                int bytesToRead = buffer.Length;
                // A bytesToValidate of 0 hashes to end of file; otherwise the last read is
                // trimmed. With 10000: 8192 bytes are read, then 1808, then bytesToRead reaches 0
                // and the loop ends. A file shorter than the limit stops at its end.
                if (bytesToValidate != 0 && (bytesToRead + totalBytesRead) > bytesToValidate)
                {
                    bytesToRead = bytesToValidate - totalBytesRead;
                    // Hashing starts at _binaryPayloadBegin, so the wrapped key and IV are covered
                    // as well as the ciphertext.
                    if (bytesToRead == 0) break; // done early
                }

                int bytesRead = _file.Read(buffer, 0, bytesToRead);
                if (bytesRead <= 0)
                    break;

                totalBytesRead += bytesRead;
                hmac.BlockUpdate(buffer, 0, bytesRead);
            }

            byte[] foundHmac = new byte[hmac.GetMacSize()];
            hmac.DoFinal(foundHmac, 0);

            if (foundHmac.Length != hmacBytes.Length)
            {
                this._logger.Error("IOKIT2 HMAC does not match expected binary length.");
                throw new IokitReaderException("IOKIT2 HMAC does not match.");
            }
            // Compares byte by byte and logs the first differing index before rejecting.
            for (int i = 0; i < foundHmac.Length; ++i)
            {
                if (foundHmac[i] != hmacBytes[i])
                {
                    this._logger.Error(string.Format("IOKIT2 HMAC mismatch at byte index {0}", i));
                    throw new IokitReaderException("IOKIT2 HMAC does not match.");
                }
            }

            // With no limit the loop stopped at end of file, so both branches record the end of
            // the stream as _binaryPayloadEnd.
            if (bytesToValidate == 0)
            {
                this._binaryPayloadEnd = this._file.Position;
            }
            else
            {
                this._file.Seek(0, SeekOrigin.End);
                this._binaryPayloadEnd = this._file.Position;
            }
        }

        /// <summary>
        /// Skips the 256-byte wrapped key and reads the IV, then returns a stream that decrypts
        /// from _file as it is read; no decompression is applied here, and the returned stream
        /// depends on _file keeping its position.
        /// </summary>
        public Stream ReturnDecryptStreamForPackageFile()
        {
            _file.Seek(_binaryPayloadBegin + 256, SeekOrigin.Begin);

            byte[] iv = new byte[16];
            {
                // This code will nicely handle any partial reads
                int bodyBytesToGo = 16;
                int bufferIndex = 0;
                while (bodyBytesToGo > 0)
                {
                    int bytesRead = _file.Read(iv, bufferIndex, bodyBytesToGo);
                    if (bytesRead <= 0)
                    {
                        break;
                    }
                    bodyBytesToGo -= bytesRead;
                    bufferIndex += bytesRead;
                }
                // A file that ends before all 16 IV bytes have been read is rejected.
                if (bufferIndex != iv.Length)
                {
                    this._logger.Error("Unexpected end of file while reading IV.");
                    throw new IokitReaderException("Unexpected end of file while reading IV.");
                }
            }

            PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(
                                                        new CbcBlockCipher(
                                                            new AesEngine()
                                                        ),
                                                        new Pkcs7Padding()
                                                    );
            ParametersWithIV parameters = new ParametersWithIV(new KeyParameter(_aesKeyBytes), iv);
            cipher.Init(false, parameters);

            // With a null write cipher, the CipherStream only decrypts on read and takes its
            // ciphertext straight from _file.
            return new CipherStream(_file, cipher, null);
        }

        public Stream DecryptAndGetReader()
        {
            _file.Seek(_binaryPayloadBegin + 256, SeekOrigin.Begin);

            byte[] iv = new byte[16];
            {
                // This code will nicely handle any partial reads
                int bodyBytesToGo = 16;
                int bufferIndex = 0;
                while (bodyBytesToGo > 0)
                {
                    int bytesRead = _file.Read(iv, bufferIndex, bodyBytesToGo);
                    if (bytesRead <= 0)
                    {
                        break;
                    }
                    bodyBytesToGo -= bytesRead;
                    bufferIndex += bytesRead;
                }
                if (bufferIndex != iv.Length)
                {
                    this._logger.Error("Unexpected end of file while reading IV.");
                    throw new IokitReaderException("Unexpected end of file while reading IV.");
                }
            }

            // The capacity is the whole span from the wrapped key to the end, which includes the
            // 272 header bytes and so is at least the decrypted size.
            MemoryStream decryptedBinaryMemoryStream = new MemoryStream((int)(_binaryPayloadEnd - _binaryPayloadBegin));
            try
            {
                PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(
                                                            new CbcBlockCipher(
                                                                new AesEngine()
                                                                ),
                                                            new Pkcs7Padding()
                                                        );
                ParametersWithIV parameters = new ParametersWithIV(new KeyParameter(_aesKeyBytes), iv);
                cipher.Init(false, parameters);
                
                // Each pass of the outer loop reads exactly one 16-byte AES block, refilling
                // across short reads.
                byte[] aesBlock = new byte[cipher.GetBlockSize()];
                byte[] workBuffer = new byte[cipher.GetOutputSize(aesBlock.Length)];

                int actual = 0;
                
                while (true)
                {
                    int bodyBytesToGo = aesBlock.Length;
                    int bufferIndex = 0;
                    while (bodyBytesToGo > 0)
                    {
                        int bytesRead = _file.Read(aesBlock, bufferIndex, bodyBytesToGo);
                        if (bytesRead <= 0)
                        {
                            if (bytesRead != 0)
                            {
                                throw new InvalidOperationException("Unexpected end of stream in encrypted payload.");
                            }

                            // actual is the output of the last ProcessBytes call; zero here means
                            // no decrypted bytes have been produced yet.
                            if (actual == 0)
                            {
                                throw new InvalidOperationException("Unexpected end of stream in encrypted payload.  No data.");
                            }

                            // DoFinal decrypts the block the padded cipher still holds and strips
                            // the PKCS7 padding, so it writes the final plaintext bytes.
                            actual = cipher.DoFinal(workBuffer, 0);
                            decryptedBinaryMemoryStream.Write(workBuffer, 0, actual);
                            decryptedBinaryMemoryStream.Seek(0, SeekOrigin.Begin);
                            // The decrypted bytes are gzip data; with leaveOpen false, disposing
                            // the GZipStream also disposes the memory stream.
                            return new GZipStream(decryptedBinaryMemoryStream, CompressionMode.Decompress, false);
                        }
                        bodyBytesToGo -= bytesRead;
                        bufferIndex += bytesRead;
                    }

                    // The padded cipher keeps the most recent block back for DoFinal, so output
                    // runs one block behind input: the first call yields 0 bytes and later calls
                    // yield 16.
                    actual = cipher.ProcessBytes(aesBlock, workBuffer, 0);
                    decryptedBinaryMemoryStream.Write(workBuffer, 0, actual);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the end-of-stream errors above or a padding error from
                // DoFinal, frees the buffer and reaches callers as an IokitReaderException.
                decryptedBinaryMemoryStream.Dispose();
                throw new IokitReaderException($"Exception while AES decrypting payload: {ex.Message}", ex);
            }
        }

        #endregion // Encryption
    }
}
