using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Utilities.Encoders;

namespace VALDAFEN.App.IoKitAnalysis
{
    public class Iokit2Reader : IokitReaderBase
    {
        public enum Iokit2Type
        {
            NOT_SET = 0,
            STANDARD_SIOKIT = 1, // Single plog file: VALDAFEN IOKIT File 2
            SIOKIT_PACKAGE_FILE = 2, // Multi-File SIOKIT: VALDAFEN IOKIT PACKAGE File 2
            UNENCRYPTED_SIOKIT_PACKAGE_FILE = 3, // Multi-File SIOKIT: VALDAFEN IOKIT PACKAGE File 2
        };
        private Iokit2Type _iokit2Type = Iokit2Type.NOT_SET;
        private string _collectorId = null;
        private string _base64Hmac;
        private string _privateRsaKeyPem = null;
        private string _base64Sha;
        private int _manifestLength;
        private SiokitManifest _manifest;
        private int _headerIndex = 0;
        private const int MAX_HEADER_LEN = 1024;
        private const int MAX_MANIFEST_LEN = (10 * 1024 * 1024); // 10MB

        public Iokit2Reader(ITrace logger, IIokitReaderCallback callback, Stream file)
            : base(logger, callback, file)
        {
        }


        public override void Parse()
        {
            ReadHeaders();
            if (_iokit2Type == Iokit2Type.STANDARD_SIOKIT)
            {
                ContinueParseStandardSiokit();
            }
            else if (_iokit2Type == Iokit2Type.SIOKIT_PACKAGE_FILE)
            {
                ContinueParsePackageFile();
            }
            else if (_iokit2Type == Iokit2Type.UNENCRYPTED_SIOKIT_PACKAGE_FILE)
            {
                ContinueParseUnencryptedPackageFile();
            }
            else
            {
                throw new InvalidOperationException("Unexpected _iokit2Type");
            }
        }

        private void ContinueParsePackageFile()
        {
            if (_base64Hmac == null)
            {
                throw new InvalidOperationException("_base64Hmac cannot be null here.");
            }

            if (_collectorId == null)
            {
                throw new InvalidOperationException("_collectorId cannot be null here.");
            }


            if (_manifestLength <= 0 || _manifestLength > MAX_MANIFEST_LEN)
            {
                _logger.Error($"Invalid manifest length IOKIT 2 file: {_manifestLength}");
                throw new IokitReaderException("Invalid manifest length in IOKIT 2 file.");
            }

            // Checks to see if collectorId is in the system.
            if (!_callback.OnValidateCollectorId(_collectorId, out _privateRsaKeyPem))
            {
                _logger.Error("Collector ID is not valid.  Abandoning parse operation.");
                throw new IokitReaderException("Invalid collector ID.");
            }
            
            if (_privateRsaKeyPem == null)
            {
                _logger.Error("Callback returned valid collector ID but a NULL private RSA key.");
                throw new InvalidOperationException("Callback returned valid collector ID but a NULL private RSA key.");
            }

            // Validate the HMAC here
            // the first 256 bytes of the file contains the AES key encrypted with the collector ID
            // private key. The HMAC appears to the be the last 16 bytes of the 256 byte AES
            var iokit2BinaryPayloadReader = new Iokit2BinaryPayloadReader(_logger, _callback, _file);
            iokit2BinaryPayloadReader.DecryptSymmetricKey(_privateRsaKeyPem);
            iokit2BinaryPayloadReader.ValidateHmac(_base64Hmac, _manifestLength + 256 + 16);
            using var decryptStream = iokit2BinaryPayloadReader.ReturnDecryptStreamForPackageFile();

            // A manifest also ought to be returned
            ReadCompressedManifest(decryptStream);

            long totalPackageLen = 0;
            if (_manifest.files.Count > 0)
            {
                totalPackageLen = _manifest.files[_manifest.files.Count - 1].offset
                                  + _manifest.files[_manifest.files.Count - 1].length;
            }

            object packageWalk;
            _callback.OnSiokitPackage(_manifest, _collectorId, totalPackageLen,
                out packageWalk);

            foreach (var manifestFile in _manifest.files)
            {
                using (var manifestStream = new ManifestFileStream(_logger, decryptStream,
                    _manifest, manifestFile, iokit2BinaryPayloadReader.AesKeyBytes))
                {
                    // This flag provides a way for the callback to be lazy and not read the whole stream
                    // particularly useful for binary files like system01012.valdafen
                    var completedReadingStream = false;

                    _callback.OnPackageFile(packageWalk, _collectorId,
                        manifestStream, totalPackageLen, out completedReadingStream);

                    if (!completedReadingStream)
                    {
                        // Just move onto the next file if we don't need to parse the entire stream
                        if (decryptStream.CanSeek)
                        {
                            decryptStream.Seek(manifestFile.offset + manifestFile.length, SeekOrigin.Begin);
                        }
                        else
                        {
                            // No choice but to read all the remaining data.
                            byte[] readBuf = new byte[8192];
                            long remainingBytes = manifestFile.length - manifestStream.Position;

                            while (remainingBytes > 0)
                            {
                                var readLen = readBuf.Length;
                                if (readLen > remainingBytes)
                                {
                                    readLen = (int)remainingBytes;
                                }

                                var bytesRead = decryptStream.Read(readBuf, 0, readLen);
                                if (bytesRead <= 0)
                                {
                                    break;
                                }

                                remainingBytes -= bytesRead;
                            }
                        }
                    }

                    // we have completed this file.
                }
            }

            _callback.OnPackageFileComplete(packageWalk, _manifest, _collectorId);
        }


        private void ReadCompressedManifest(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            using (var manifestMemStream = new MemoryStream(_manifestLength))
            {
                var bytesToRead = _manifestLength;
                var buf = new byte[4096];

                while (bytesToRead > 0)
                {
                    var readLen = buf.Length;
                    if (readLen > bytesToRead)
                    {
                        readLen = bytesToRead;
                    }

                    var bytesRead = stream.Read(buf, 0, readLen);
                    if (bytesRead <= 0)
                    {
                        _logger.Error(
                            $"Unexpected end of file in compressed manifest.  Doest not match length: {_manifestLength}");
                        throw new IokitReaderException("Unexpected end of file in compressed manifest.");
                    }

                    bytesToRead -= bytesRead;
                    manifestMemStream.Write(buf, 0, bytesRead);
                }

                // now ready to decompress
                manifestMemStream.Seek(0, SeekOrigin.Begin);
                try
                {
                    using (var gzipStream = new GZipStream(manifestMemStream, CompressionMode.Decompress, false))
                    {
                        using (var sr = new StreamReader(gzipStream, new
                            UTF8Encoding()))
                        {
                            var reader = new JsonSerializer();
                            _manifest =
                                (SiokitManifest) reader.Deserialize(sr, typeof(SiokitManifest));
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new IokitReaderException("Unexpected exception reading SIOKIT pacakge file manifest", ex);
                }
            }
        }

        private void ContinueParseUnencryptedPackageFile()
        {
            if (_base64Sha == null)
            {
                throw new InvalidOperationException("_base64Sha cannot be null here.");
            }

            if (_manifestLength <= 0 || _manifestLength > MAX_MANIFEST_LEN)
            {
                _logger.Error($"Invalid manifest length IOKIT 2 file: {_manifestLength}");
                throw new IokitReaderException("Invalid manifest length in IOKIT 2 file.");
            }

            ReadCompressedManifest(_file);
            long payloadStart = _file.CanSeek ? _file.Position : 0;

            long totalPackageLen = 0;
            if (_manifest.files.Count > 0)
            {
                totalPackageLen = _manifest.files[_manifest.files.Count - 1].offset
                                  + _manifest.files[_manifest.files.Count - 1].length;
            }

            object packageWalk;
            _callback.OnSiokitPackage(_manifest, _collectorId, totalPackageLen,
                out packageWalk);

            foreach (var manifestFile in _manifest.files)
            {
                using (var manifestStream = new ManifestFileStream(_logger, _file,
                    _manifest, manifestFile, null))
                {
                    // This flag provides a way for the callback to be lazy and not read the whole stream
                    // particularly useful for binary files like system01012.valdafen
                    var completedReadingStream = false;

                    _callback.OnPackageFile(packageWalk, _collectorId,
                        manifestStream, totalPackageLen, out completedReadingStream);

                    if (!completedReadingStream)
                    {
                        // Just move onto the next file if we don't need to parse the entire stream
                        if (_file.CanSeek)
                        {
                            _file.Seek(payloadStart + manifestFile.offset + manifestFile.length, SeekOrigin.Begin);
                        }
                        else
                        {
                            // No choice but to read all the remaining data.
                            byte[] readBuf = new byte[8192];
                            long remainingBytes = manifestFile.length - manifestStream.Position;

                            while (remainingBytes > 0)
                            {
                                var readLen = readBuf.Length;
                                if (readLen > remainingBytes)
                                {
                                    readLen = (int) remainingBytes;
                                }

                                var bytesRead = _file.Read(readBuf, 0, readLen);
                                if (bytesRead <= 0)
                                {
                                    break;
                                }

                                remainingBytes -= bytesRead;
                            }
                        }
                    }

                    // we have completed this file.
                }
            }

            _callback.OnPackageFileComplete(packageWalk, _manifest, _collectorId);
        }

        private void ContinueParseStandardSiokit()
        {
            if (_base64Hmac == null)
            {
                throw new InvalidOperationException("_base64Hmac cannot be null here.");
            }

            if (_collectorId == null)
            {
                throw new InvalidOperationException("_collectorId cannot be null here.");
            }

            // Checks to see if collectorId is in the system.
            if (!_callback.OnValidateCollectorId(_collectorId, out _privateRsaKeyPem))
            {
                _logger.Error("Collector ID is not valid.  Abandoning parse operation.");
                throw new IokitReaderException("Invalid collector ID.");
            }
            
            if (_privateRsaKeyPem == null)
            {
                _logger.Error("Callback returned valid collector ID but a NULL private RSA key.");
                throw new InvalidOperationException("Callback returned valid collector ID but a NULL private RSA key.");
            }

            // Validate the HMAC here
            // the first 256 bytes of the file contains the AES key encrypted with the collector ID
            // private key. The HMAC appears to the be the last 16 bytes of the 256 byte AES
            var iokit2BinaryPayloadReader = new Iokit2BinaryPayloadReader(_logger, _callback, _file);
            iokit2BinaryPayloadReader.DecryptSymmetricKey(_privateRsaKeyPem);
            iokit2BinaryPayloadReader.ValidateHmac(_base64Hmac, 0);
            
            using (var decryptStream = iokit2BinaryPayloadReader.DecryptAndGetReader())
            {
                // reader is now correctly seeked to the correct position and decrypted
                var inputReader = new Utf8Reader(decryptStream, Iokit2Reader._isDebug);

                var plogHeaderInfo = ReadPlogHeader(inputReader);

                if (plogHeaderInfo.Version < short.MinValue || plogHeaderInfo.Version > short.MaxValue)
                {
                    _logger.Warn($"plogHeaderInfo.Version is outside the range for a short int {plogHeaderInfo.Version}");
                }

                _callback.OnIokitPlogHeaderV2(plogHeaderInfo.Collector, plogHeaderInfo.CollectorVersion, (short) plogHeaderInfo.Version, _collectorId, plogHeaderInfo);
                _callback.OnParseXml(inputReader, plogHeaderInfo);
                _callback.OnParseComplete(plogHeaderInfo.EndTimeUtc);
            }
        }

        /// <summary>
        /// Reads an entire string including the EOL character. Expects an ASCII or UTF-8 compatible
        /// string and thus reads a byte at a time.  The EOL is consumed but not returned.
        /// Note that we can't use the Utf8Reader here because it buffers results and can't
        /// ensure the proper position when we abandon reading from the stream.
        /// </summary>
        /// <returns>An ASCII or UTF-8 string terminated with \n</returns>
        /// <exception cref="IokitReaderException"></exception>
        private string ReadHeaderLine()
        {
            StringBuilder sb = new StringBuilder(128);

            while (_headerIndex < MAX_HEADER_LEN) // Just to prevent runaway parsing.
            {
                var ch = _file.ReadByte();
                if (ch == -1)
                {
                    _logger.Error($"Unexpected end of IOKIT 2 file while reading headers at character index {_headerIndex}");
                    throw new IokitReaderException("Unexpected end of IOKIT 2 file.");
                }

                _headerIndex++;
                if (ch == '\n')
                {
                    break;
                }

                sb.Append((char) ch);
            }

            return sb.ToString();
        }


        private void ReadHeaders()
        {
            // Read first header to determine if this is a Standard Iokit 2 file or an iokit package file.
            string firstHeaderLine = ReadHeaderLine();
            var isPackageFile = false;
            if (!firstHeaderLine.StartsWith("VALDAFEN IOKIT File 2."))
            {
                if (!firstHeaderLine.StartsWith("VALDAFEN IOKIT PACKAGE File 2."))
                {
                    _logger.Error("Unexpected first header in IOKIT 2 file: " + firstHeaderLine);
                    throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                }

                isPackageFile = true;
                // PACKAGE FILE
            }
            else
            {
                _iokit2Type = Iokit2Type.STANDARD_SIOKIT;
            }

            string secondHeaderLine = ReadHeaderLine();

            const string base64HmacIdentifier = "HMAC256: ";

            const string base64ShaIdentifier = "SHA256: ";

            if (!secondHeaderLine.StartsWith(base64HmacIdentifier))
            {
                if (isPackageFile)
                {
                    if (!secondHeaderLine.StartsWith(base64ShaIdentifier))
                    {
                        _logger.Error("Unexpected second header in IOKIT 2 file: " + secondHeaderLine);
                        throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                    }

                    _iokit2Type = Iokit2Type.UNENCRYPTED_SIOKIT_PACKAGE_FILE;
                }
                else
                {
                    _logger.Error("Unexpected second header in IOKIT 2 file: " + secondHeaderLine);
                    throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                }
            }
            else if (isPackageFile)
            {
                _iokit2Type = Iokit2Type.SIOKIT_PACKAGE_FILE;
            }

            if (_iokit2Type == Iokit2Type.STANDARD_SIOKIT)
            {
                // This is the original single file IOKIT 2 format.
                var thirdHeaderLine = ReadHeaderLine();
                const string keyIdPrefix = "KeyID: ";
                if (!thirdHeaderLine.StartsWith(keyIdPrefix))
                {
                    _logger.Error("Unexpected third header in IOKIT 2 file: " + thirdHeaderLine);
                    throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                }

                var fourthLine = ReadHeaderLine();
                if (fourthLine.Length > 0)
                {
                    _logger.Error("Unexpected last line in header.");
                    throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                }


                _base64Hmac = secondHeaderLine.Substring(base64HmacIdentifier.Length).Trim();
                _collectorId = thirdHeaderLine.Substring(keyIdPrefix.Length).Trim();
            }
            else if (_iokit2Type == Iokit2Type.SIOKIT_PACKAGE_FILE)
            {
                var thirdHeaderLine = ReadHeaderLine();
                const string keyIdPrefix = "KeyID: ";
                if (!thirdHeaderLine.StartsWith(keyIdPrefix))
                {
                    _logger.Error("Unexpected third header in IOKIT 2 package file: " + thirdHeaderLine);
                    throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                }

                var fourthHeaderLine = ReadHeaderLine();
                const string manifestLengthPrefix = "Manifest Length: ";
                if (!fourthHeaderLine.StartsWith(manifestLengthPrefix))
                {
                    _logger.Error("Unexpected fourth header in IOKIT 2 package file: " + fourthHeaderLine);
                    throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                }

                var fifthLine = ReadHeaderLine();
                if (fifthLine.Length > 0)
                {
                    _logger.Error("Unexpected last line in header.");
                    throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                }

                _base64Hmac = secondHeaderLine.Substring(base64HmacIdentifier.Length).Trim();
                _collectorId = thirdHeaderLine.Substring(keyIdPrefix.Length).Trim();
                if (!int.TryParse(fourthHeaderLine.Substring(manifestLengthPrefix.Length), out this._manifestLength))
                {
                    _logger.Error("Invalid manifest length header in IOKIT 2 package file: " + fourthHeaderLine);
                    throw new IokitReaderException("Invalid manifest length header in IOKIT 2 package file.");
                }
            }
            else if (_iokit2Type == Iokit2Type.UNENCRYPTED_SIOKIT_PACKAGE_FILE)
            {
                var thirdHeaderLine = ReadHeaderLine();
                const string manifestLengthPrefix = "Manifest Length: ";
                if (!thirdHeaderLine.StartsWith(manifestLengthPrefix))
                {
                    _logger.Error("Unexpected fourth header in IOKIT 2 package file: " + thirdHeaderLine);
                    throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                }

                var fourthLine = ReadHeaderLine();
                if (fourthLine.Length > 0)
                {
                    _logger.Error("Unexpected last line in header.");
                    throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                }

                _base64Sha = secondHeaderLine.Substring(base64ShaIdentifier.Length).Trim();
                if (!int.TryParse(thirdHeaderLine.Substring(manifestLengthPrefix.Length),
                    out this._manifestLength))
                {
                    _logger.Error("Invalid manifest length header in IOKIT 2 package file: " + thirdHeaderLine);
                    throw new IokitReaderException("Invalid manifest length header in IOKIT 2 package file.");
                }
            }
            else
            {
                throw new InvalidOperationException("Unexpected SIOKIT type");
            }
        }

        /// <summary>
        /// Validates that the XmlElement tag is an XML header tag. If not, throws
        /// an IokitReaderException.
        /// </summary>
        /// <param name="xmlTag">XmlElement to validate against being an XML header.</param>
        /// <exception cref="IokitReaderException"></exception>
        private void ValidateXmlHeaderTag(XmlElement xmlTag)
        {
            if (xmlTag.ElementType != ElementType.XmlHeaderTag)
            {
                throw new IokitReaderException("Expected XML header tag not found.");
            }
        }

        /// <summary>
        /// Reads the top of the file from the headerReader which should be an Utf8Reader that
        /// has already read the headers. Expects to read the XML header tag plus the plog
        /// header tag.
        /// </summary>
        /// <param name="headerReader"></param>
        /// <returns></returns>
        private PlogHeaderInfo ReadPlogHeader(Utf8Reader headerReader)
        {
            if (headerReader == null)
            {
                throw new ArgumentNullException(nameof(headerReader));
            }

            var xmlTag = XmlElement.ReadFrom(headerReader);
            ValidateXmlHeaderTag(xmlTag);

            // Just ignore comment tags in the header.  We only look for the p:Log tag.
            var element = XmlElement.ReadFrom(headerReader);
            while (element.ElementType == ElementType.CommentTag)
            {
                element = XmlElement.ReadFrom(headerReader);
            }

            return ValidatePLogTag(element);
        }

        /// <summary>
        /// Validates that the xml tag is a valid p:Log tag. Use to get information
        /// about the plog header in one place.
        /// </summary>
        /// <param name="xmlTag">The XmlElement to validate</param>
        /// <returns>Valid PlogHeaderInfo or exception. Never returns null.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="IokitReaderException"></exception>
        private PlogHeaderInfo ValidatePLogTag(XmlElement xmlTag)
        {
            if (xmlTag == null)
            {
                throw new ArgumentNullException(nameof(xmlTag));
            }

            return new PlogHeaderInfo(xmlTag, IokitVersion.Iokit2);
        }
    }
}
