/*
 * Handles the encrypted binary section of a version-2 file in steps that must run in order.
 * DecryptSymmetricKey reads a 256-byte RSA-OAEP block at the current stream position and recovers
 * the AES key. ValidateHmac rereads the section from that same start and checks an HMAC-SHA256
 * keyed with the recovered key. One of the two decrypt methods then seeks past the RSA block,
 * reads a 16-byte IV and decrypts with AES-CBC and PKCS7 padding. The stream must be seekable
 * because the later steps seek back to the remembered start, and the recovered key is exposed
 * through AesKeyBytes for reuse by other readers.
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
using System.Security.Cryptography;

namespace GartaTro.Collector.Siokit.Common.Implementation
{
    // https://github.com/BouncyCastle/bc-csharp/blob/master/crypto/tests/Pkcs1Test.cs	From TestOaepSha1_1 to TestOaepSha1_2
    // To OpenSSL compatible PEM reader 

    public class Iokit2BinaryPayloadReader
    {
        private readonly ITrace _logger;
        private readonly IIokitReaderCallback _callback;
        private readonly Stream _file;
        /// <summary>
        /// Null until DecryptSymmetricKey succeeds; ValidateHmac checks for null to enforce the
        /// call order.
        /// </summary>
        private byte[] _aesKeyBytes;
        /// <summary>
        /// Stream offset where the RSA-encrypted key block begins; it is the origin of the HMAC
        /// range, and adding 256 gives the IV position.
        /// </summary>
        private long _binaryPayloadBegin;
        /// <summary>
        /// Stream offset where HMAC validation ended; DecryptAndGetReader uses its distance from
        /// _binaryPayloadBegin as the initial capacity of the decrypted buffer.
        /// </summary>
        private long _binaryPayloadEnd;

        public byte[] AesKeyBytes
        {
            get
            {
                return _aesKeyBytes;
            }
        }

        public Iokit2BinaryPayloadReader(ITrace logger, IIokitReaderCallback callback, Stream file)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            if (file == null)
            {
                throw new ArgumentNullException("file");
            }
            _logger = logger;
            _callback = callback;
            _file = file;

            // ValidateHmac and both decrypt methods seek back to _binaryPayloadBegin, which a
            // forward-only stream can't do.
            if (!_file.CanSeek)
            {
                throw new InvalidOperationException("Stream must be seakable for Iokit2BinaryPayloadReader.");
            }
        }

        /// <summary>
        /// Reads a PEM-encoded RSA key pair with BouncyCastle's PemReader. A PEM holding some other
        /// object type makes the cast throw, and a null result is rejected by the caller.
        /// </summary>
        private AsymmetricCipherKeyPair InitializePrivateKey(string privateRsaKeyPem)
        {
            if (privateRsaKeyPem == null)
            {
                throw new ArgumentNullException("privateRsaKeyPem");
            }

            AsymmetricCipherKeyPair keyPair;

            using (StringReader reader = new StringReader(privateRsaKeyPem))
            {
                PemReader pemReader = new PemReader(reader);
                keyPair = (AsymmetricCipherKeyPair)pemReader.ReadObject();
            }
            return keyPair;
        }

        // Decrypts the symmetric key using RSA keys.
        public void DecryptSymmetricKey(string privateRsaKeyPem)
        {
            AsymmetricCipherKeyPair keyPair = InitializePrivateKey(privateRsaKeyPem);
            if (keyPair == null)
            {
                throw new InvalidOperationException("Invalid RSA key");
            }
            // OAEP padding over raw RSA, initialised for decryption (false) with the private key
            // and the library's default OAEP digest.
            OaepEncoding rsaEngine = new OaepEncoding(new RsaEngine());
            rsaEngine.Init(false, keyPair.Private);

            // Read the key and decrypt it
            _binaryPayloadBegin = _file.Position;
            // For decryption the input block size equals the RSA modulus length in bytes, so 256
            // means only a 2048-bit key is accepted.
            int blockSize = rsaEngine.GetInputBlockSize();
            if (blockSize != 256) {
                throw new InvalidOperationException("Unexpected cipher block size.");
            }
            byte[] block = new byte[blockSize];
            int remaining = blockSize;
            int idx = 0;
            // Stream.Read may return fewer bytes than asked, so this loops until the whole block
            // is filled; e.g. reads of 200 then 56 bytes end with idx 256.
            while (remaining > 0) {
                int bytesRead = _file.Read(block, idx, remaining);
                if (bytesRead <= 0) {
                    _logger.Error("Unexpected end of IOKIT2 file when reading the RSA encrypted AES cipher key.");
                    throw new IokitReaderException("Unexpected end of IOKIT2 file when reading the RSA encrypted AES cipher key.");
                }
                remaining -= bytesRead;
                idx += bytesRead;
            }
            // ProcessBlock removes the OAEP padding and returns the plaintext AES key; a wrong
            // private key or a corrupt block makes it throw instead of returning a key.
            _aesKeyBytes = rsaEngine.ProcessBlock(block, 0, blockSize);
        }

        // Reads the full encrypted binary section and validates it.
        public void ValidateHmac(string base64Hmac, int bytesToValidate)
        {
            if (_aesKeyBytes == null)
            {
                throw new InvalidOperationException("DecryptSymmetricKey() must be called successfully before ValidateHmac().");
            }

            if (base64Hmac == null)
            {
                throw new ArgumentNullException("base64Hmac");
            }

            // FromBase64String throws FormatException on malformed text before any stream reading
            // happens.
            byte[] expectedHmac = Convert.FromBase64String(base64Hmac);
            // Initialize HMAC
            HMac hmac = new HMac(new Sha256Digest());
            hmac.Init(new KeyParameter(_aesKeyBytes));
            // The decoded value must be exactly the SHA-256 MAC size of 32 bytes before any of the
            // payload is read.
            if (expectedHmac.Length != hmac.GetMacSize())
            {
                _logger.Error("IOKIT2 HMAC in header does not match expected binary length.");
                throw new IokitReaderException("IOKIT2 HMAC does not match.");
            }

            // Read the encrypted data and update HMAC
            _file.Seek(_binaryPayloadBegin, SeekOrigin.Begin);
            byte[] buffer = new byte[8192];
            int totalBytesRead = 0;
            while (true) {
                int bytesToRead = buffer.Length;
                // A bytesToValidate of 0 means read to the end of the stream; otherwise reads are
                // clipped so the total stops exactly at the limit. For example, a limit of 20000
                // gives reads of 8192, 8192 and 3616, and then a zero-size request ends the loop.
                if (bytesToValidate != 0 && bytesToRead + totalBytesRead > bytesToValidate) {
                    bytesToRead = bytesToValidate - totalBytesRead;
                    if (bytesToRead == 0) {
                        break;
                    }
                }
                int bytesRead = _file.Read(buffer, 0, bytesToRead);
                // If the stream ends early the loop simply stops; the missing bytes then show up
                // only as an HMAC mismatch.
                if (bytesRead <= 0) {
                    break;
                }
                totalBytesRead += bytesRead;
                hmac.BlockUpdate(buffer, 0, bytesRead);
            }

            byte[] computedHmac = new byte[hmac.GetMacSize()];
            hmac.DoFinal(computedHmac, 0);
            // Validate HMAC
            if (computedHmac.Length != expectedHmac.Length)
            {
                _logger.Error("IOKIT2 HMAC does not match expected binary length.");
                throw new IokitReaderException("IOKIT2 HMAC does not match.");
            }

            // Compares byte by byte and stops at the first difference, logging its index.
            for (int i = 0; i < computedHmac.Length; i++)
            {
                if (computedHmac[i] != expectedHmac[i])
                {
                    _logger.Error(string.Format("IOKIT2 HMAC mismatch at byte index {0}", i));
                    throw new IokitReaderException("IOKIT2 HMAC does not match.");
                }
            }

            // When validating to the end, the position is already at the end; with a limit the
            // stream is sought to its end, so _binaryPayloadEnd is the stream end in both cases.
            if (bytesToValidate == 0) {
                _binaryPayloadEnd = _file.Position;
            } else { 
                _file.Seek(0, SeekOrigin.End);
                _binaryPayloadEnd = _file.Position;
            }
        }

        /// <summary>
        /// Seeks past the 256-byte key block and reads the 16-byte IV. It returns a stream that
        /// decrypts on the fly as it reads directly from _file, with nothing buffered, so _file's
        /// position advances as the caller reads.
        /// </summary>
        public Stream ReturnDecryptStreamForPackageFile() {
            _file.Seek(_binaryPayloadBegin + 256, SeekOrigin.Begin);
            byte[] iv = new byte[16];
            int remaining = 16;
            int idx = 0;
            // Unlike the key read, a short read just leaves this loop; the idx check below turns
            // it into an error.
            while (remaining > 0) {
                int amountRead = _file.Read(iv, idx, remaining);
                if (amountRead <= 0) {
                    break;
                }
                remaining -= amountRead;
                idx += amountRead;
            }

            if (idx != iv.Length) {
                _logger.Error("Unexpected end of file while reading IV.");
                throw new IokitReaderException("Unexpected end of file while reading IV.");
            }

            // AES in CBC mode with PKCS7 padding; the length of _aesKeyBytes picks AES-128, 192 or
            // 256, and any other length makes Init throw.
            PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new AesEngine()), new Pkcs7Padding());
            ParametersWithIV parameters = new ParametersWithIV(new KeyParameter(_aesKeyBytes), iv);
            cipher.Init(false, parameters);

            return new CipherStream(_file, cipher, null);
        }

        /// <summary>
        /// Decrypts the whole payload into memory and returns it wrapped in a gzip-decompressing
        /// stream. Because leaveOpen is false, disposing the returned stream also disposes the
        /// memory buffer.
        /// </summary>
        public Stream DecryptAndGetReader()
        {
            _file.Seek(_binaryPayloadBegin + 256, SeekOrigin.Begin);
            byte[] iv = new byte[16];
            int remaining = 16;
            int idx = 0;
            while (remaining > 0) {
                int amountRead = _file.Read(iv, idx, remaining);
                if (amountRead <= 0) {
                    break;
                }
                remaining -= amountRead;
                idx += amountRead;
            }

            if (idx != iv.Length) {
                _logger.Error("Unexpected end of file while reading IV.");
                throw new IokitReaderException("Unexpected end of file while reading IV.");
            }

            // Capacity comes from the span recorded by ValidateHmac, which includes the 272 bytes
            // of key block and IV, so it is slightly more than the ciphertext needs.
            MemoryStream decryptedStream = new MemoryStream((int)(_binaryPayloadEnd - _binaryPayloadBegin));

            try {
                PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new AesEngine()), new Pkcs7Padding());
                ParametersWithIV parameters = new ParametersWithIV(new KeyParameter(_aesKeyBytes), iv);
                cipher.Init(false, parameters);

                // Works one AES block (16 bytes) at a time; outputBuffer is sized by GetOutputSize
                // so it can hold either one block's output or the final flush.
                byte[] block = new byte[cipher.GetBlockSize()];
                byte[] outputBuffer = new byte[cipher.GetOutputSize(block.Length)];

                int numBytesRecv = 0;

                while (true) {
                    idx = 0;
                    remaining = block.Length;
                    // Fills the whole block before decrypting, since Stream.Read may return
                    // partial counts.
                    while (remaining > 0) {
                        int amountRead = _file.Read(block, idx, remaining);
                        if (amountRead <= 0) {
                            if (amountRead != 0) {
                                throw new InvalidOperationException("Unexpected end of stream in encrypted payload.");
                            }
                            // numBytesRecv holds the output of the latest ProcessBytes. The padded
                            // cipher holds back one block, so the count is still 0 after a single
                            // block, and a payload of one block or none is rejected here.
                            if (numBytesRecv == 0) {
                                throw new InvalidOperationException("Unexpected end of stream in encrypted payload.  No data.");
                            }
                            // DoFinal decrypts the held-back block and strips the PKCS7 padding;
                            // the buffer is then rewound so gzip reads from its start.
                            numBytesRecv = cipher.DoFinal(outputBuffer, 0);
                            decryptedStream.Write(outputBuffer, 0, numBytesRecv);
                            decryptedStream.Seek(0, SeekOrigin.Begin);
                            return new System.IO.Compression.GZipStream(decryptedStream, System.IO.Compression.CompressionMode.Decompress, false);
                        }
                        remaining -= amountRead;
                        idx += amountRead;
                    }
                    // When decrypting, ProcessBytes keeps the most recent block until DoFinal, so
                    // the first call returns 0 and each later call returns 16.
                    numBytesRecv = cipher.ProcessBytes(block, outputBuffer, 0);
                    decryptedStream.Write(outputBuffer, 0, numBytesRecv);
                }
            } catch (Exception ex) {
                // Every failure here, including bad padding from DoFinal and the end-of-stream
                // errors above, frees the buffer and is rethrown as IokitReaderException with the
                // original as the inner exception.
                decryptedStream.Dispose();
                throw new IokitReaderException(string.Format("Exception while AES decrypting payload: {0}", ex.Message), ex);
            }
        }
    }
}
