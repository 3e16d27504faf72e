/*
 * Writes a document stream to a file as a compressed, encrypted package. The input is
 * gzip-compressed into memory, then encrypted with a freshly generated 256-bit AES key and IV, and
 * that key and IV are themselves encrypted with an RSA key obtained from DossierKey. The file
 * starts with a UTF-8 text header carrying a SHA-256 hash of the binary payload. The payload
 * follows: the RSA-encrypted key, then the RSA-encrypted IV, then the AES ciphertext.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;

namespace GartaTro.Consumer.Dossier.Shared
{
    public class DossierFileSerializer : IDossierFileSerializer
    {
        /// <summary>
        /// The checks run synchronously before the async work starts, so a blank filename or null
        /// document throws at the call rather than inside the returned task.
        /// </summary>
        public Task SerializeToStreamAsync(string filename, Stream document, CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(filename))
            {
                throw new ArgumentNullException(nameof(filename));
            }

            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            return Serialize(filename, document, cancellationToken);
        }

        private async Task Serialize(string filename, Stream document, CancellationToken cancellationToken)
        {
            // FileMode.Create overwrites any existing file, and FileShare.Read lets other readers
            // open it while it is being written.
            using (var fstream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
            using (var aes = new AesCryptoServiceProvider() { KeySize = 256 })
            {
                aes.GenerateKey();
                aes.GenerateIV();

                using (var encTransform = aes.CreateEncryptor(aes.Key, aes.IV))
                {
                    //Encrypt the symmetric key and IV
                    byte[] symKeyCipher;

                    using (var rsa = new RSACryptoServiceProvider(2048))
                    {
                        // The RSA key arrives as XML text in a SecureString, and the lambda hands
                        // that text to FromXmlString.
                        Encryption.HandleSecureString(DossierKey.GetValue().Result, str => rsa.FromXmlString(str));

                        // Keeps the imported key from being stored in the machine's key container
                        // when the provider is disposed.
                        rsa.PersistKeyInCsp = false;

                        // Passing true selects OAEP padding. Each ciphertext is as long as the RSA
                        // modulus, so a 2048-bit key gives 256 bytes each and 512 in total.
                        var encKey = rsa.Encrypt(aes.Key, true);
                        var encIV = rsa.Encrypt(aes.IV, true);

                        // The key ciphertext comes first and the IV ciphertext second, so a reader
                        // must split this block at the RSA modulus length.
                        symKeyCipher = new byte[encKey.Length + encIV.Length];

                        Buffer.BlockCopy(encKey, 0, symKeyCipher, 0, encKey.Length);
                        Buffer.BlockCopy(encIV, 0, symKeyCipher, encKey.Length, encIV.Length);
                    }

                    //Read in the file, compress, encrypt, and write it out:
                    using (var compressedMemStream = new MemoryStream())
                    {
                        // leaveOpen is true, so disposing the compressor writes the gzip trailer
                        // without closing the memory stream. The using block must end before the
                        // length is read.
                        using (var compressor = new GZipStream(compressedMemStream, CompressionMode.Compress, true))
                        {
                            await document.CopyToAsync(compressor);
                        }

                        // After compression the position equals the compressed length, which the
                        // encryption loop uses to find its last chunk.
                        var compressedLength = compressedMemStream.Position;
                        compressedMemStream.Seek(0, SeekOrigin.Begin);

                        using (var encryptedMemStream = new MemoryStream())
                        {
                            //Start by writing the symmetric key (encrypted via RSA) and IV (encrypted via RSA)
                            encryptedMemStream.Write(symKeyCipher, 0, symKeyCipher.Length);

                            // The loop reads one AES block (16 bytes) at a time and sends the
                            // chunk that brings the running total to the compressed length through
                            // TransformFinalBlock, which adds padding. For 40 compressed bytes, it
                            // reads 16 and 16 through TransformBlock, then the last 8 are padded
                            // to one 16-byte final block, giving 48 bytes.
                            long totLen = 0;
                            while (true)
                            {
                                var bytesIn = new byte[encTransform.InputBlockSize];
                                var bytesOut = new byte[encTransform.OutputBlockSize];
                                var bytesRead = compressedMemStream.Read(bytesIn, 0, bytesIn.Length);
                                totLen += bytesRead;

                                if (totLen == compressedLength)
                                {
                                    var bytesFinal = encTransform.TransformFinalBlock(bytesIn, 0, bytesRead);
                                    encryptedMemStream.Write(bytesFinal, 0, bytesFinal.Length);
                                    break;
                                }

                                encTransform.TransformBlock(bytesIn, 0, bytesIn.Length, bytesOut, 0);
                                encryptedMemStream.Write(bytesOut, 0, bytesOut.Length);
                            }

                            // ComputeHash reads to the end, so the stream is rewound before
                            // hashing and again afterwards for the copy. The hash covers the
                            // RSA-wrapped key and IV as well as the ciphertext.
                            encryptedMemStream.Seek(0, SeekOrigin.Begin);

                            byte[] hashCode = null;
                            using (var shaCsp = new SHA256CryptoServiceProvider())
                            {
                                hashCode = shaCsp.ComputeHash(encryptedMemStream);
                            }

                            encryptedMemStream.Seek(0, SeekOrigin.Begin);

                            //Base64-encode the hash and then build the header and write the encrypted file
                            var strHash = Convert.ToBase64String(hashCode);

                            // leaveOpen keeps fstream usable after the writer is disposed. The
                            // header is UTF-8 without a BOM.
                            using (var headerWriter = new StreamWriter(fstream, new UTF8Encoding(false), 1024, true))
                            {
                                await headerWriter.WriteAsync("VALDAFEN-F\n").ConfigureAwait(false);
                                await headerWriter.WriteAsync("FormatVersion: 1.0\n").ConfigureAwait(false);
                                await headerWriter.WriteAsync("Key ID: 660ef4c16a2de63\n").ConfigureAwait(false);
                                await headerWriter.WriteAsync("SHA256 of payload: ").ConfigureAwait(false);
                                await headerWriter.WriteAsync(strHash).ConfigureAwait(false);
                                // The blank line ends the text header, and the binary payload
                                // begins right after it.
                                await headerWriter.WriteAsync("\n\n").ConfigureAwait(false);
                                // The flush must happen before the payload is written, so that the
                                // header bytes come first in the file.
                                await headerWriter.FlushAsync().ConfigureAwait(false);
                            }

                            // The payload is copied in 64 KiB chunks, and only this copy observes
                            // the cancellation token.
                            var buf = new byte[65536];
                            while (true)
                            {
                                var bytesRead = encryptedMemStream.Read(buf, 0, buf.Length);
                                if (bytesRead == 0)
                                {
                                    break;
                                }

                                await fstream.WriteAsync(buf, 0, bytesRead, cancellationToken);
                            }
                        }
                    }
                }

                fstream.Flush();
            }
        }
    }
}
