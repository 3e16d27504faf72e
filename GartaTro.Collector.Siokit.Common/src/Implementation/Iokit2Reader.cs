/*
 * Parses a version-2 file, which starts with newline-terminated text header lines followed by a
 * payload in one of three layouts, selected by the first two header lines. ReadHeaders fills the
 * shared fields (type, HMAC or SHA text, collector ID, manifest length), and Parse dispatches on
 * the type. A standard file is authenticated and decrypted, and its embedded XML is handed to the
 * callback. An encrypted package file has its key block, IV and manifest authenticated; a gzip
 * JSON manifest is then decrypted, and each listed file is streamed to the callback. An
 * unencrypted package file reads its manifest and files directly from the stream. The callback
 * supplies the RSA private key for each collector ID and decides, per file, whether the reader
 * must skip the rest of that file.
 */
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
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
using System.Linq;
using System.Text;

namespace GartaTro.Collector.Siokit.Common.Implementation
{
    public class Iokit2Reader : IokitReaderBase
    {
        /// <summary>
        /// Set by ReadHeaders; NOT_SET is the field's default and Parse rejects it.
        /// </summary>
        public enum Iokit2Type
        {
            NOT_SET,
            STANDARD_SIOKIT,
            SIOKIT_PACKAGE_FILE,
            UNENCRYPTED_SIOKIT_PACKAGE_FILE
        }

        private Iokit2Type _iokit2Type;
        private string _collectorId;
        private string _base64Hmac;
        private string _privateRsaKeyPem;
        private string _base64Sha;
        /// <summary>
        /// Byte count of the compressed manifest as stored, parsed from the header; it stays 0 for
        /// standard files.
        /// </summary>
        private int _manifestLength;
        private SiokitManifest _manifest;
        /// <summary>
        /// Total header bytes consumed across all ReadHeaderLine calls, bounded by MAX_HEADER_LEN.
        /// </summary>
        private int _headerIndex;

        /// <summary>
        /// A limit on the whole header block, not on each line.
        /// </summary>
        private const int MAX_HEADER_LEN = 1024;
        /// <summary>
        /// Upper bound on _manifestLength in both package paths, i.e. 10,485,760 bytes.
        /// </summary>
        private const int MAX_MANIFEST_LEN = 10 * 1024 * 1024;        // 10 MB

        public Iokit2Reader(ITrace logger, IIokitReaderCallback callback, Stream file) : base(logger, callback, file)
        {
        }

        public override void Parse()
        {
            // Read headers.

            ReadHeaders();

            if (_iokit2Type == Iokit2Type.STANDARD_SIOKIT) {
                ContinueParseStandardSiokit();
            } else if (_iokit2Type == Iokit2Type.SIOKIT_PACKAGE_FILE) {
                ContinueParsePackageFile();
            } else if (_iokit2Type == Iokit2Type.UNENCRYPTED_SIOKIT_PACKAGE_FILE) {
                ContinueParseUnencryptedPackageFile();
            } else {
                throw new InvalidOperationException("Unexpected _iokit2Type");
            }
        }

        /// <summary>
        /// Encrypted package flow. The callback approves the collector ID and supplies the PEM key,
        /// and the key block is decrypted. The HMAC is checked over the key block, IV and manifest
        /// only. Then a single decrypting stream is read first for the manifest and then for each
        /// file in manifest order.
        /// </summary>
        private void ContinueParsePackageFile() {
            if (_base64Hmac == null) {
                throw new InvalidOperationException("_base64Hmac cannot be null here.");
            }
            if (_collectorId == null) {
                throw new InvalidOperationException("_collectorId cannot be null here.");
            }
            // The length must lie between 1 and MAX_MANIFEST_LEN inclusive; TryParse may have
            // produced a negative or zero value.
            if (_manifestLength <= 0 || _manifestLength > MAX_MANIFEST_LEN) {
                _logger.Error(string.Format("Invalid manifest length IOKIT 2 file: {0}", _manifestLength));
                throw new IokitReaderException("Invalid manifest length in IOKIT 2 file.");
            }

            // Validate the collector ID.

            if (!_callback.OnValidateCollectorId(_collectorId, out _privateRsaKeyPem)) {
                _logger.Error("Collector ID is not valid.  Abandoning parse operation.");
                throw new IokitReaderException("Invalid collector ID.");
            }

            // OnValidateCollectorId returns false to reject the file; when it returns true it must
            // also supply a non-null PEM key.
            if (_privateRsaKeyPem == null) {
                _logger.Error("Callback returned valid collector ID but a NULL private RSA key.");
                throw new InvalidOperationException("Callback returned valid collector ID but a NULL private RSA key.");
            }

            // With calllback validation, we know that the file is compressed.

            Iokit2BinaryPayloadReader iokit2BinaryPayloadReader = new Iokit2BinaryPayloadReader(_logger, _callback, _file);
            iokit2BinaryPayloadReader.DecryptSymmetricKey(_privateRsaKeyPem);
            // The covered range is 256 key bytes plus 16 IV bytes plus the manifest length, so a
            // 4000-byte manifest covers 4272 bytes; file data after the manifest lies outside this
            // range.
            iokit2BinaryPayloadReader.ValidateHmac(_base64Hmac, _manifestLength + 256 + 16);     // The manifest length is the length of the json + padding.
            
            // The returned stream decrypts lazily from _file, so the manifest and then the file
            // bodies must be read from it in order.
            using (Stream compressedPayloadStream = iokit2BinaryPayloadReader.ReturnDecryptStreamForPackageFile()) {

            // Just now is where we can read where read the JSON compressed manifest.

            ReadCompressedManifest(compressedPayloadStream);

            // Gather some stats while we're here.

            long payloadLength = 0;
            // The payload size is taken as the last entry's offset plus its length, which is the
            // payload end when entries are in ascending offset order; an empty list gives 0.
            if (_manifest.files.Count > 0) {
                payloadLength = _manifest.files[_manifest.files.Count - 1].offset + _manifest.files[_manifest.files.Count - 1].length;
            }

            object state;
            // The callback returns a state object that is passed back unchanged to each
            // OnPackageFile call and to OnPackageFileComplete.
            _callback.OnSiokitPackage(_manifest, _collectorId, payloadLength, out state); 

            foreach (ManifestFile manifestFile in _manifest.files) {
                // Each file gets a view over the shared decrypting stream plus the AES key, and
                // the view is disposed before the next file starts.
                using (ManifestFileStream manifestFileStream = new ManifestFileStream(_logger, compressedPayloadStream, _manifest, manifestFile, iokit2BinaryPayloadReader.AesKeyBytes)) {
                    bool continueOnToNextFile = false;
                    _callback.OnPackageFile(state, _collectorId, manifestFileStream, payloadLength, out continueOnToNextFile);
                    // When the callback reports false, the reader itself moves past the remaining
                    // bytes of this file before the next entry.
                    if (!continueOnToNextFile) {
                        // Advance the stream to the next file.
                        if (compressedPayloadStream.CanSeek) {
                            // The seek target is the entry's offset plus length, measured from the
                            // start of the decrypted stream.
                            compressedPayloadStream.Seek(manifestFile.offset + manifestFile.length, SeekOrigin.Begin);
                        } else {
                            // Read from the stream until the end of the file.  This should be a rare occurance.
                            byte[] buffer = new byte[8192];
                            // Otherwise it reads and discards the bytes the callback left unread.
                            // For example, a 20000-byte file read to position 5000 leaves 15000,
                            // discarded in reads of 8192 and 6808.
                            long howManyLeft = manifestFile.length - manifestFileStream.Position;
                            while (howManyLeft > 0) {
                                int amountToRead = buffer.Length;
                                if (amountToRead > howManyLeft) {
                                    amountToRead = (int) howManyLeft;
                                }
                                int amountRead = compressedPayloadStream.Read(buffer, 0, amountToRead);
                                // End of stream stops the skip early without an error.
                                if (amountRead <= 0) {
                                    break;
                                }
                                howManyLeft -= amountRead;
                            }
                        }
                    }
                }
            }
            _callback.OnPackageFileComplete(state, _manifest, _collectorId);
            }
        }

        /// <summary>
        /// Reads exactly _manifestLength bytes from the given stream into memory, then gunzips them
        /// and deserializes the JSON into _manifest. The buffer holds still-compressed bytes, and
        /// the exact-length read leaves the stream at the first byte after the manifest, where file
        /// data begins.
        /// </summary>
        private void ReadCompressedManifest(Stream stream) {
            if (stream == null) {
                throw new ArgumentNullException("stream");
            }

            using (MemoryStream decompressedManifestStream = new MemoryStream(_manifestLength)) {

                int remaining = _manifestLength;
                byte[] block = new byte[4096];
                while (remaining > 0) {
                    int amount = block.Length;
                    if (amount > remaining) {
                        amount = remaining;
                    }
                    int howMany = stream.Read(block, 0, amount);
                    // A short stream is an error here, unlike in the file-skipping loops.
                    if (howMany <= 0) {
                        _logger.Error(string.Format("Unexpected end of file in compressed manifest.  Doest not match length: {0}", _manifestLength));
                        throw new IokitReaderException("Unexpected end of file in compressed manifest.");
                    }
                    remaining -= howMany;
                    decompressedManifestStream.Write(block, 0, howMany);
                }

                decompressedManifestStream.Seek(0, SeekOrigin.Begin);

                try {
                    // Decompress our manifest!
                    using (GZipStream gzipStream = new GZipStream(decompressedManifestStream, CompressionMode.Decompress)) {
                        using (StreamReader reader = new StreamReader(gzipStream, new UTF8Encoding())) {
                            JsonSerializer serializer = new JsonSerializer();
                            _manifest = (SiokitManifest) serializer.Deserialize(reader, typeof(SiokitManifest));
                        }
                    }
                } catch (Exception ex) {
                    // Gzip and JSON failures are both surfaced as IokitReaderException, with the
                    // cause kept as the inner exception.
                    throw new IokitReaderException("Unexpected exception reading SIOKIT pacakge file manifest", ex);
                }
            }
        }

        /// <summary>
        /// Unencrypted package flow: the manifest and file bodies are read straight from _file with
        /// no decryption. _collectorId stays null for the callbacks here, because this header
        /// layout has no KeyID line.
        /// </summary>
        private void ContinueParseUnencryptedPackageFile() {
            if (_base64Sha == null) {
                throw new InvalidOperationException("_base64Sha cannot be null here.");
            }
            if (_manifestLength <= 0 || _manifestLength > MAX_MANIFEST_LEN) {
                _logger.Error(string.Format("Invalid manifest length IOKIT 2 file: {0}", _manifestLength));
                throw new IokitReaderException("Invalid manifest length in IOKIT 2 file.");
            }

            // Unencrypted, we still need to read the manifest!
            ReadCompressedManifest(_file);
            // Manifest offsets are relative to the first byte after the manifest; on a
            // non-seekable stream 0 is used, and the seek branch below is not taken.
            long payloadStart = _file.CanSeek ? _file.Position : 0;

            // Gather some stats while we're here.

            long payloadLength = 0;
            if (_manifest.files.Count > 0) {
                payloadLength = _manifest.files[_manifest.files.Count - 1].offset + _manifest.files[_manifest.files.Count - 1].length;
            }

            object state;
            _callback.OnSiokitPackage(_manifest, _collectorId, payloadLength, out state); 

            foreach (ManifestFile manifestFile in _manifest.files) {
                using (ManifestFileStream manifestFileStream = new ManifestFileStream(_logger, _file, _manifest, manifestFile, null /* aesKeyBytes, null because unencrypted */)) {
                    bool continueOnToNextFile = false;
                    _callback.OnPackageFile(state, _collectorId, manifestFileStream, payloadLength, out continueOnToNextFile);
                    if (!continueOnToNextFile) {
                        // Advance the stream to the next file.
                        if (_file.CanSeek) {
                            // The target is payloadStart plus entry offset plus length; e.g.
                            // payloadStart 600, offset 1000 and length 500 give 2100.
                            _file.Seek(payloadStart + manifestFile.offset + manifestFile.length, SeekOrigin.Begin);
                        } else {
                            // Read from the stream until the end of the file.  This should be a rare occurance.
                            byte[] buffer = new byte[8192];
                            long howManyLeft = manifestFile.length - manifestFileStream.Position;
                            while (howManyLeft > 0) {
                                int amountToRead = buffer.Length;
                                if (amountToRead > howManyLeft) {
                                    amountToRead = (int) howManyLeft;
                                }
                                int amountRead = _file.Read(buffer, 0, amountToRead);
                                if (amountRead <= 0) {
                                    break;
                                }
                                howManyLeft -= amountRead;
                            }
                        }
                    }
                }
            }
            _callback.OnPackageFileComplete(state, _manifest, _collectorId);
        }

        /// <summary>
        /// Standard flow: the HMAC covers everything from the key block to the end of the stream.
        /// The decrypted, gunzipped content is an XML document whose prolog and root element become
        /// the header; the callback then parses the rest from the same reader.
        /// </summary>
        private void ContinueParseStandardSiokit()
        {
            if (_base64Hmac == null) {
                throw new InvalidOperationException("_base64Hmac cannot be null here.");
            }
            if (_collectorId == null) {
                throw new InvalidOperationException("_collectorId cannot be null here.");
            }

            // Validate the collector ID.

            if (!_callback.OnValidateCollectorId(_collectorId, out _privateRsaKeyPem)) {
                _logger.Error("Collector ID is not valid.  Abandoning parse operation.");
                throw new IokitReaderException("Invalid collector ID.");
            }

            if (_privateRsaKeyPem == null) {
                _logger.Error("Callback returned valid collector ID but a NULL private RSA key.");
                throw new InvalidOperationException("Callback returned valid collector ID but a NULL private RSA key.");
            }

            // With calllback validation, we know that the file is compressed.

            Iokit2BinaryPayloadReader iokit2BinaryPayloadReader = new Iokit2BinaryPayloadReader(_logger, _callback, _file);
            iokit2BinaryPayloadReader.DecryptSymmetricKey(_privateRsaKeyPem);
            iokit2BinaryPayloadReader.ValidateHmac(_base64Hmac, 0);     // 0 getting validated to the end of the file.
            // Disposing the gzip stream after the callbacks also frees the in-memory decrypted
            // buffer.
            using (Stream decryptedStream = iokit2BinaryPayloadReader.DecryptAndGetReader()) {
                Utf8Reader xmlReader = new Utf8Reader(decryptedStream, _isDebug);
                
                // Read the PLOG header
                PlogHeaderInfo plogHeaderInfo = ReadPlogHeader(xmlReader);

                // As in the version-1 path, an out-of-range version is only logged and then
                // narrowed by the cast.
                if (plogHeaderInfo.Version < short.MinValue || plogHeaderInfo.Version > short.MaxValue)
                {
                    _logger.Warn(string.Format("plogHeaderInfo.Version is outside the range for a short int {0}", plogHeaderInfo.Version));
                }

                _callback.OnIokitPlogHeaderV2(plogHeaderInfo.Collector, plogHeaderInfo.CollectorVersion, (short)plogHeaderInfo.Version, _collectorId, plogHeaderInfo);

                // Parse it!

                _callback.OnParseXml(xmlReader, plogHeaderInfo);

                _callback.OnParseComplete(plogHeaderInfo.EndTimeUtc);
            }
        }

        /// <summary>
        /// Reads one byte at a time up to a 0x0A newline, which is not included in the result. Each
        /// byte becomes one char, so bytes above 0x7F map directly to the matching Latin-1
        /// characters rather than being UTF-8 decoded. The loop is also bounded by the header
        /// budget shared across all header lines.
        /// </summary>
        private string ReadHeaderLine() {
            StringBuilder sb = new StringBuilder(128);
            // Read the file until we get a line terminated by ASCII '\n'
            while (_headerIndex < MAX_HEADER_LEN) {
                int b = _file.ReadByte();
                if (b == -1) {
                    _logger.Error(string.Format("Unexpected end of IOKIT 2 file while reading headers at character index {0}", _headerIndex));
                    throw new IokitReaderException("Unexpected end of IOKIT 2 file.");
                }
                _headerIndex++;
                if (b == 0x0A) {
                    break;
                }
                sb.Append((char)b);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The first line selects standard or package; the second selects HMAC or SHA, and SHA is
        /// allowed only for package files, which gives the three types. Each type then expects a
        /// fixed set of further lines ending in an empty divider line. The prefix checks use
        /// StartsWith, so any text after '2.' on the first line is accepted.
        /// </summary>
        private void ReadHeaders() {
            string firstLine = ReadHeaderLine();
            bool isPackageFile = false;

            if (!firstLine.StartsWith("VALDAFEN IOKIT File 2.")) {
                if (!firstLine.StartsWith("VALDAFEN IOKIT PACKAGE File 2.")) {
                    _logger.Error("Unexpected first header in IOKIT 2 file: " + firstLine);
                    throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                }
                isPackageFile = true;
            } else {
                _iokit2Type = Iokit2Type.STANDARD_SIOKIT;
            }

            string secondLine = ReadHeaderLine();

            const string hmacTag = "HMAC256: ";
            const string shaTag = "SHA256: ";

            if (!secondLine.StartsWith(hmacTag)) {
                if (isPackageFile) {
                    if (!secondLine.StartsWith(shaTag)) {
                        _logger.Error("Unexpected second header in IOKIT 2 file: " + secondLine);
                        throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                    }
                    _iokit2Type = Iokit2Type.UNENCRYPTED_SIOKIT_PACKAGE_FILE;
                } else {
                    _logger.Error("Unexpected second header in IOKIT 2 file: " + secondLine);
                    throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                }
            } else {
                if (isPackageFile) {
                    _iokit2Type = Iokit2Type.SIOKIT_PACKAGE_FILE;
                } else {
                    _iokit2Type = Iokit2Type.STANDARD_SIOKIT;
                }
            }

            if (_iokit2Type == Iokit2Type.STANDARD_SIOKIT) {
                string thirdLine = ReadHeaderLine();
                const string keyIdTag = "KeyID: ";
                if (!thirdLine.StartsWith(keyIdTag)) {
                    _logger.Error("Unexpected third header in IOKIT 2 file: " + thirdLine);
                    throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                }
                string dividerLine = ReadHeaderLine();
                if (dividerLine.Length > 0) {
                    _logger.Error("Unexpected last line in header.");
                    throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                }
                // Values are taken only after the divider line is confirmed, with the tag removed
                // and surrounding whitespace trimmed.
                _base64Hmac = secondLine.Substring(hmacTag.Length).Trim();
                _collectorId = thirdLine.Substring(keyIdTag.Length).Trim();
            } else if (_iokit2Type == Iokit2Type.SIOKIT_PACKAGE_FILE) {
                string thirdLine = ReadHeaderLine();
                const string keyIdTag2 = "KeyID: ";
                if (!thirdLine.StartsWith(keyIdTag2)) {
                    _logger.Error("Unexpected third header in IOKIT 2 package file: " + thirdLine);
                    throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                }
                string fourthLine = ReadHeaderLine();
                const string manifestTag = "Manifest Length: ";
                if (!fourthLine.StartsWith(manifestTag)) {
                    _logger.Error("Unexpected fourth header in IOKIT 2 package file: " + fourthLine);
                    throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                }
                string dividerLine = ReadHeaderLine();
                if (dividerLine.Length > 0) {
                    _logger.Error("Unexpected last line in header.");
                    throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                }
                _base64Hmac = secondLine.Substring(hmacTag.Length).Trim();
                _collectorId = thirdLine.Substring(keyIdTag2.Length).Trim();
                // int.TryParse with default styles allows surrounding whitespace and a sign, so a
                // negative length parses here and is rejected later by the range check.
                if (!int.TryParse(fourthLine.Substring(manifestTag.Length), out _manifestLength)) {
                    _logger.Error("Invalid manifest length header in IOKIT 2 package file: " + fourthLine);
                    throw new IokitReaderException("Invalid manifest length header in IOKIT 2 package file.");
                }
            } else if (_iokit2Type == Iokit2Type.UNENCRYPTED_SIOKIT_PACKAGE_FILE) {
                // Unencrypted package headers have no KeyID line, so the manifest length comes on
                // the third line.
                string thirdLine = ReadHeaderLine();
                const string manifestTag = "Manifest Length: ";
                if (!thirdLine.StartsWith(manifestTag)) {
                    _logger.Error("Unexpected fourth header in IOKIT 2 package file: " + thirdLine);
                    throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                }
                string dividerLine = ReadHeaderLine();
                if (dividerLine.Length > 0) {
                    _logger.Error("Unexpected last line in header.");
                    throw new IokitReaderException("Unexpected header in IOKIT 2 file.");
                }
                _base64Sha = secondLine.Substring(shaTag.Length).Trim();
                if (!int.TryParse(thirdLine.Substring(manifestTag.Length), out _manifestLength)) {
                    _logger.Error("Invalid manifest length header in IOKIT 2 package file: " + thirdLine);
                    throw new IokitReaderException("Invalid manifest length header in IOKIT 2 package file.");
                }
            } else {
                throw new InvalidOperationException("Unexpected SIOKIT type");
            }
        }

        private void ValidateXmlHeaderTag(XmlElement xmlTag) {
            if (xmlTag.ElementType != ElementType.XmlHeaderTag) {
                throw new IokitReaderException("Expected XML header tag not found.");
            }
        }

        /// <summary>
        /// Reads the XML declaration, skips comments and builds header info from the root element.
        /// Unlike the version-1 reader, no extra character is consumed afterwards, so the
        /// callback's parser continues right after the root tag.
        /// </summary>
        private PlogHeaderInfo ReadPlogHeader(Utf8Reader headerReader) {
            if (headerReader == null) {
                throw new ArgumentNullException("headerReader");
            }

            XmlElement xmlTag = XmlElement.ReadFrom(headerReader);
            ValidateXmlHeaderTag(xmlTag);

            xmlTag = XmlElement.ReadFrom(headerReader);

            while (xmlTag.ElementType == ElementType.CommentTag) {
                xmlTag = XmlElement.ReadFrom(headerReader);    // Read plog                
            }

            PlogHeaderInfo plogHeaderInfo = ValidatePLogTag(xmlTag);    // Validate plog

            return plogHeaderInfo;
        }

        private PlogHeaderInfo ValidatePLogTag(XmlElement xmlTag)
        {
            if (xmlTag == null)
            {
                throw new ArgumentNullException("xmlTag");
            }

            return new PlogHeaderInfo(xmlTag, IokitVersion.Iokit2);
        }
    }
}
