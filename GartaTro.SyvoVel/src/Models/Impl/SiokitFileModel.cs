/*
 * Packs a source file into a SIOKIT file and unpacks it again. Generate compresses the input,
 * encrypts it with a fresh random AES-256 key and IV, wraps that key with RSA-OAEP under the
 * configured Iokit2Key, and computes an HMAC-SHA256 keyed by the AES key over the wrapped key, IV
 * and ciphertext. The output is a three-line text header (version, Base64 HMAC, KeyID) and a blank
 * line, followed by the wrapped key, IV and ciphertext as raw bytes. Parse reverses these steps:
 * it reads the header, unwraps the AES key with the supplied RSA key, checks the HMAC, decrypts,
 * then decompresses. Intermediate data goes through randomly named temporary files that are
 * deleted in finally blocks.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.SyvoVel.Facades;
using GartaTro.SyvoVel.Infrastructure;
using GartaTro.SyvoVel.Infrastructure.ExtensionMethods;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Macs;

namespace GartaTro.SyvoVel.Models.Impl
{
    public class SiokitFileModel : ISiokitFileModel
    {
        /// <summary>
        /// Written as the minor part of the header version, giving the first line "VALDAFEN IOKIT
        /// File 2.21".
        /// </summary>
        public const int LatestPLogVersion = 21;
        /// <summary>
        /// FileStream buffer sizes; ReadBufferSize is also the chunk size GenerateSiokitToFile uses
        /// when it copies the ciphertext.
        /// </summary>
        private const int ReadBufferSize = 8192;
        private const int WriteBufferSize = 65536;

        private readonly IMetaConfiguration _configuration;
        private readonly IFileSystemFacade _fileSystemFacade;
        private readonly ICryptoFactory _cryptoFactory;

        public SiokitFileModel(IMetaConfiguration configuration, IFileSystemFacade fileSystemFacade, ICryptoFactory cryptoFactory)
        {
            _configuration = configuration;
            _fileSystemFacade = fileSystemFacade;
            _cryptoFactory = cryptoFactory;
        }

        /// <summary>
        /// The caller's source file is only read. Path.GetRandomFileName returns a bare file name,
        /// so the temporary files are created relative to the current working directory.
        /// </summary>
        public async Task Generate(string sourceFilePath, string targetFilePath, CancellationToken cancellationToken)
        {
            var temporaryCompressedFilePath = Path.GetRandomFileName();
            var temporaryEncryptedContentFilePath = Path.GetRandomFileName();

            try
            {
                // Compress source file content first
                await _fileSystemFacade.Compress(sourceFilePath, temporaryCompressedFilePath, cancellationToken);

                // Generates a new 32-byte key and 16-byte IV per call, matching the lengths
                // GetSymmetricEncryptionTransform demands; the key serves both for AES and as the
                // HMAC key.
                var aesKeyBytes = _cryptoFactory.GetRandomByteArray(32);
                var ivBytes = _cryptoFactory.GetRandomByteArray(16);

                // Encrypt AES key using collector's asymmetric key
                var asymmetricEncryptionCypher = _cryptoFactory.GetAsymmetricEncryptionCypher(_configuration.Iokit2Key);
                // With a 2048-bit RSA key this yields 256 bytes, the fixed length Parse reads
                // back.
                var encryptedAesKeyBytes = asymmetricEncryptionCypher.Encrypt(aesKeyBytes);

                // Encrypt compressed file content and generate it's signature to build SIOKIT header later
                byte[] hashBytes;
                // Opened ReadWrite so the same stream can be rewound and read back for the HMAC
                // after encryption finishes.
                using (var targetFileStream = new FileStream(temporaryEncryptedContentFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, WriteBufferSize))
                {
                    using (var sourceStream = new FileStream(temporaryCompressedFilePath, FileMode.Open, FileAccess.Read, FileShare.None, ReadBufferSize))
                    {
                        var symmetricEncryptionTransform = _cryptoFactory.GetSymmetricEncryptionTransform(aesKeyBytes, ivBytes);
                        await symmetricEncryptionTransform.Encrypt(sourceStream, targetFileStream, cancellationToken);

                        // The HMAC input order is wrapped key, IV, then ciphertext, which is
                        // exactly the byte order of the output file after its header. Parse relies
                        // on this order when it hashes from the header end to the end of the file.
                        var hmacHasher = _cryptoFactory.GetHmacHasher(aesKeyBytes);
                        hmacHasher.BlockUpdate(encryptedAesKeyBytes, 0, encryptedAesKeyBytes.Length);
                        hmacHasher.BlockUpdate(ivBytes, 0, ivBytes.Length);
                        // Rewinds to the first ciphertext byte; ComputeHash reads from the current
                        // position and continues after the key and IV already fed in.
                        targetFileStream.Seek(0, SeekOrigin.Begin);
                        
                        hashBytes = await hmacHasher.ComputeHash(targetFileStream, cancellationToken);
                    }
                }

                // The header needs the final HMAC, so the output can only be assembled after the
                // ciphertext is complete, which is why the ciphertext goes to a second temporary
                // file first.
                var siokitHeader = GetSiokitHeader(LatestPLogVersion, _configuration.CollectorId, hashBytes);
                var headerBytes = Encoding.UTF8.GetBytes(siokitHeader);

                await GenerateSiokitToFile(temporaryEncryptedContentFilePath, targetFilePath, encryptedAesKeyBytes, ivBytes, headerBytes, cancellationToken);
            }
            finally
            {
                // File.Delete does not throw for a missing file, so this cleanup also works when a
                // failure happened before a temporary file was created.
                File.Delete(temporaryCompressedFilePath);
                File.Delete(temporaryEncryptedContentFilePath);
            }
        }

        /// <summary>
        /// Expects the layout written by Generate, and rsaKey must hold the private key that
        /// matches the key used to wrap the AES key. A bad header or HMAC mismatch throws
        /// InvalidOperationException before any content is decrypted.
        /// </summary>
        public async Task Parse(string sourceFilePath, string targetFilePath, SecureString rsaKey, CancellationToken cancellationToken)
        {
            // Reads the header through a separate text reader and returns the byte offset at which
            // the binary data starts.
            var (hmacBytes, keyId, binaryContentStartPosition) = await GetSiokitHeaderParameters(sourceFilePath);
            var temporaryDecryptedContentFilePath = Path.GetRandomFileName();

            try
            {
                using (var sourceStream = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read, FileShare.None, ReadBufferSize))
                using (var targetStream = new FileStream(temporaryDecryptedContentFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, WriteBufferSize))
                {
                    sourceStream.Seek(binaryContentStartPosition, SeekOrigin.Begin);

                    // Read encrypted AES key
                    var encryptedAesKeyBytes = new byte[256];
                    // Reads a fixed 256 bytes, the RSA-OAEP output size for a 2048-bit key; any
                    // other size would misalign the IV and the content.
                    await sourceStream.ReadAsync(encryptedAesKeyBytes, 0, 256, cancellationToken);

                    // Decrypt AES key using at's asymmetric key
                    var asymmetricDecryptionCypher = _cryptoFactory.GetAsymmetricDecryptionCypher(rsaKey);
                    var aesKeyBytes = asymmetricDecryptionCypher.Decrypt(encryptedAesKeyBytes);

                    // Read IV
                    var ivBytes = new byte[16];
                    await sourceStream.ReadAsync(ivBytes, 0, 16, cancellationToken);

                    // Remembered so decryption can seek back here after the HMAC pass has consumed
                    // the stream to its end.
                    var encryptedCompressedContentStartPosition = sourceStream.Position;

                    // Check signature
                    var hasher = _cryptoFactory.GetHmacHasher(aesKeyBytes);

                    // A SHA-256 HMAC is 32 bytes; checking the length first keeps the byte loop
                    // below from indexing past either array.
                    if (hmacBytes.Length != hasher.GetMacSize())
                    {
                        throw new InvalidOperationException("Invalid SIOKIT file");
                    }

                    // Hashes from the start of the wrapped key through the end of the file, the
                    // same bytes in the same order that Generate fed the HMAC.
                    sourceStream.Seek(binaryContentStartPosition, SeekOrigin.Begin);
                    var hashBytes = await hasher.ComputeHash(sourceStream, cancellationToken);
                    for (var i = 0; i < hmacBytes.Length; i++)
                    {
                        // ReSharper disable once InvertIf
                        if (hmacBytes[i] != hashBytes[i])
                        {
                            throw new InvalidOperationException("Invalid SIOKIT file");
                        }
                    }

                    var symmetricDecryptionTransform = _cryptoFactory.GetSymmetricDecryptionTransform(aesKeyBytes, ivBytes);

                    sourceStream.Seek(encryptedCompressedContentStartPosition, SeekOrigin.Begin);
                    await symmetricDecryptionTransform.Decrypt(sourceStream, targetStream, cancellationToken);
                }

                // Decompression runs after both streams are disposed, so the temporary file is
                // flushed and closed.
                await _fileSystemFacade.Decompress(temporaryDecryptedContentFilePath, targetFilePath, cancellationToken);
            }
            finally
            {
                File.Delete(temporaryDecryptedContentFilePath);
            }
        }

        /// <summary>
        /// Example: minor version 21, a 32-byte HMAC (44 Base64 characters) and collector id "abc"
        /// give "VALDAFEN IOKIT File 2.21\n", "HMAC256: &lt;44 chars&gt;\n", "KeyID: abc\n" and an
        /// empty line. GetSiokitHeaderParameters expects exactly these prefixes and these four '\n'
        /// characters.
        /// </summary>
        private static string GetSiokitHeader(int pLogMinorVersion, string collectorId, byte[] hmac)
        {
            return $"VALDAFEN IOKIT File 2.{pLogMinorVersion}\n" +
                   "HMAC256: " + Convert.ToBase64String(hmac) + "\n" +
                   $"KeyID: {collectorId}\n\n";
        }

        private static async Task GenerateSiokitToFile(
            string sourceFilepath,
            string targetFilePath,
            byte[] encryptedAesKeyBytes,
            byte[] ivBytes,
            byte[] headerBytes,
            CancellationToken cancellationToken)
        {
            var contentBuffer = new byte[ReadBufferSize];

            using var targetFileStream = new FileStream(targetFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, WriteBufferSize);
            using var sourceStream = new FileStream(sourceFilepath, FileMode.Open, FileAccess.Read, FileShare.None, ReadBufferSize);

            // Writes the parts in the order Parse reads them: header, wrapped key, IV, then the
            // ciphertext, copied in ReadBufferSize chunks until ReadAsync returns 0.
            await targetFileStream.WriteAsync(headerBytes, 0, headerBytes.Length, cancellationToken);
            await targetFileStream.WriteAsync(encryptedAesKeyBytes, 0, encryptedAesKeyBytes.Length, cancellationToken);
            await targetFileStream.WriteAsync(ivBytes, 0, ivBytes.Length, cancellationToken);

            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var counter = await sourceStream.ReadAsync(contentBuffer, 0, ReadBufferSize, cancellationToken);

                if (counter < 0)
                {
                    throw new InvalidOperationException("Unexpected end of stream.");
                }

                if (counter == 0)
                {
                    // End of content
                    break;
                }

                await targetFileStream.WriteAsync(contentBuffer, 0, counter, cancellationToken);
            }
        }

        /// <summary>
        /// Returns the HMAC bytes, the KeyID text and the byte offset of the first binary byte.
        /// </summary>
        private async Task<(byte[], string, long)> GetSiokitHeaderParameters(string sourceFilePath)
        {
            var sourceFileInfo = new FileInfo(sourceFilePath);

            long headersEndPosition;
            string siokitHeaderLine;
            string hmacHeaderLine;
            string keyIdHeaderLine;

            // Get the Iokit file header first to determine if the file needs to be decrypted
            using (var sourceTextReader = sourceFileInfo.OpenText())
            {
                siokitHeaderLine = await sourceTextReader.ReadLineAsync();
                hmacHeaderLine = await sourceTextReader.ReadLineAsync();
                keyIdHeaderLine = await sourceTextReader.ReadLineAsync();
                await sourceTextReader.ReadLineAsync();
                // The offset is the sum of the three line lengths plus four '\n' bytes, three line
                // ends and the blank line. Example: 24 + 53 + 10 characters give 91. The offset
                // equals the byte position only when lines end in a single '\n' and every header
                // character is one UTF-8 byte.
                headersEndPosition = siokitHeaderLine.Length + hmacHeaderLine.Length + keyIdHeaderLine.Length + 4;
            }

            // Validate headers
            if (siokitHeaderLine.IndexOf("VALDAFEN IOKIT File 2.", StringComparison.InvariantCulture) != 0)
            {
                throw new InvalidOperationException("Unsupported SIOKIT file");
            }

            if (hmacHeaderLine.IndexOf("HMAC256: ", StringComparison.InvariantCulture) != 0 || keyIdHeaderLine.IndexOf("KeyID: ", StringComparison.InvariantCulture) != 0)
            {
                throw new InvalidOperationException("Invalid SIOKIT file");
            }

            // Trim drops surrounding whitespace, and a value left empty after the prefix is
            // rejected below.
            var hmacBase64String = hmacHeaderLine.Substring("HMAC256: ".Length, hmacHeaderLine.Length - "HMAC256: ".Length).Trim();
            var keyId = keyIdHeaderLine.Substring("KeyID: ".Length, keyIdHeaderLine.Length - "KeyID: ".Length).Trim();

            if (string.IsNullOrEmpty(hmacBase64String) || string.IsNullOrEmpty(keyId))
            {
                throw new InvalidOperationException("Invalid SIOKIT file");
            }

            // Malformed Base64 makes Convert.FromBase64String throw FormatException.
            var hmacBytes = Convert.FromBase64String(hmacBase64String);

            return (hmacBytes, keyId, headersEndPosition);
        }
    }
}
