/*
 * Builds an encrypted package on a caller's stream from a manifest reader's files. Each file is
 * first staged in a temp file, either gzipped or copied raw, and gets its offset, length and a
 * base64 HMAC keyed with the AES key. A text header with a blank HMAC slot comes next, then the
 * RSA-encrypted AES key, the IV, and the AES-encrypted gzipped manifest followed by the staged
 * file data in one cipher stream. The payload start is then read back to compute an HMAC that is
 * written into the reserved slot, so the output stream must be readable and seekable.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Siokit.Common.Interfaces;
using GartaTro.Collector.Siokit.Common.Models;
using GartaTro.Collector.Siokit.Common.Utility;

namespace GartaTro.Collector.Siokit.Common.Implementation
{
    public class SiokitWriter : ISiokitWriter
    {
        private readonly ITrace _trace;
        private readonly IFeatureToggle _featureToggle;
        /// <summary>
        /// Starts at construction time, so the first progress event fires no sooner than 500 ms
        /// after the writer is created.
        /// </summary>
        private DateTime _lastProgressUpdate = DateTime.UtcNow;
        /// <summary>
        /// Denominator and numerator of the progress percentage; the numerator grows only while an
        /// OnProgress handler is attached.
        /// </summary>
        private long _totalByteEstimate = 0, _bytesProcessedThusFar = 0;
        public event OnProgressEvent OnProgress;

        /// <summary>
        /// Appended to the header's "2." prefix, so 21 yields the version text 2.21.
        /// </summary>
        public const int LATEST_PLOG_VERSION = 21;

        public SiokitWriter(ITrace trace, IFeatureToggle featureToggle)
        {
            _trace = trace ?? throw new ArgumentNullException(nameof(trace));
            _featureToggle = featureToggle ?? throw new ArgumentNullException(nameof(featureToggle));
        }

        public async Task WriteToStreamAsync(string collectorId, string base64PemRsaPublicKey, ISiokitManifestReader siokitManifestReader, Stream outputStream, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (collectorId == null) throw new ArgumentNullException(nameof(collectorId));
            if (base64PemRsaPublicKey == null) throw new ArgumentNullException(nameof(base64PemRsaPublicKey));
            if (siokitManifestReader == null) throw new ArgumentNullException(nameof(siokitManifestReader));
            if (outputStream == null) throw new ArgumentNullException(nameof(outputStream));

            _trace.Info("Writing SIOKIT file to stream.");

            // A random name in the system temp folder; FileOptions.DeleteOnClose below removes the
            // file when its using block ends, including on exceptions.
            var tempFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            _trace.Debug($"Using temp file: {tempFileName}");

            // Twice the original size, covering the staging pass and the copy of the scratch pad;
            // e.g. 1,000 bytes of files gives 2,000. Zero is rejected, which also keeps
            // UpdateProgress from dividing by zero.
            _totalByteEstimate = siokitManifestReader.GetOriginalSizeOfFiles() * 2;
            if (_totalByteEstimate == 0)
            {
                throw new InvalidOperationException("No bytes for the manifest?");
            }

            using (var aesEncryptor = new AesEncryptor())
            {
                using (var tempFileScratchPad = new FileStream(tempFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, 64 * 1024,
                    FileOptions.DeleteOnClose))
                {

                    // Loop through all the files putting them into the sciratchPad;
                    foreach (var manifestFile in siokitManifestReader.GetManifestFiles())
                    {
                        // Each call sets OffsetInSiokit, LengthInSiokit and Integrity on the file,
                        // so every file is staged before the JSON manifest is fetched.
                        // Cancellation is checked between files as well as inside each copy.
                        await WriteFileToScratchPadAsync(tempFileScratchPad, aesEncryptor, manifestFile, cancellationToken);
                        cancellationToken.ThrowIfCancellationRequested();
                    }

                    _trace.Debug($"Scratchpad size: {tempFileScratchPad.Position}");

                    long positionOfHmac = 0;
                    long positionOfBinaryPayload = 0;
                    long sizeOfManifest = 0;
                    var jsonManifest = siokitManifestReader.GetJsonManifest();
                    using (var memory = new MemoryStream(128 * 1024))
                    {
                        // Both writers are disposed before the size is read, so the gzip trailer
                        // is counted in sizeOfManifest; UTF8Encoding(false) writes no byte order
                        // mark.
                        using (var compressor = new GZipStream(memory, CompressionLevel.Fastest, leaveOpen: true))
                        using (var streamWriter = new StreamWriter(compressor, new System.Text.UTF8Encoding(false), 8192, leaveOpen: true))
                        {
                            streamWriter.Write(jsonManifest);
                            streamWriter.Flush();
                            compressor.Flush();
                        }

                        sizeOfManifest = memory.Position;
                        memory.Seek(0, SeekOrigin.Begin);

                        // Write out to the stream.
                        // first write out the header.
                        var headerString = @"VALDAFEN IOKIT PACKAGE File 2." + LATEST_PLOG_VERSION + "\n";
                        var headerByteArray = System.Text.Encoding.UTF8.GetBytes(headerString);
                        await outputStream.WriteAsync(headerByteArray, 0, headerByteArray.Length, cancellationToken);

                        // Write out HMAC
                        positionOfHmac = outputStream.Position + 8 + 1; // CLIENT-2580 Add "HMAC256:" + LF
                        var hmacToWrite = "HMAC256:" + "                                                  " + "\n";
                        var hmacByteArray = System.Text.Encoding.UTF8.GetBytes(hmacToWrite);
                        await outputStream.WriteAsync(hmacByteArray, 0, hmacByteArray.Length, cancellationToken);


                        // Write out Key Id
                        var keyIdToWrite = "KeyID: " + collectorId + "\n";
                        var keyIdByteArray = System.Text.Encoding.UTF8.GetBytes(keyIdToWrite);
                        await outputStream.WriteAsync(keyIdByteArray, 0, keyIdByteArray.Length, cancellationToken);

                        // Write out length
                        var lengthToWrite = "Manifest Length: " + sizeOfManifest + "\n\n";
                        // The extra newline ends the text header with a blank line; e.g. a
                        // 3,500-byte compressed manifest gives "Manifest Length: 3500".
                        var lengthByteArray = System.Text.Encoding.UTF8.GetBytes(lengthToWrite);
                        await outputStream.WriteAsync(lengthByteArray, 0, lengthByteArray.Length, cancellationToken);

                        // Everything from here on is binary, and this is where the range hashed
                        // for the header HMAC begins.
                        positionOfBinaryPayload = outputStream.Position;

                        _trace.Debug($"Position of HMAC: {positionOfHmac}");
                        _trace.Debug($"Position of Binary Payload: {positionOfBinaryPayload}");

                        // The RSA-encrypted AES key and the raw IV are written unencrypted ahead
                        // of the ciphertext.
                        var rsaEncryptedKey = RsaEncryptor.Encrypt(aesEncryptor.GetKey(), base64PemRsaPublicKey);
                        await outputStream.WriteAsync(rsaEncryptedKey, 0, rsaEncryptedKey.Length, cancellationToken);
                        var iv = aesEncryptor.GetIV();
                        await outputStream.WriteAsync(iv, 0, iv.Length, cancellationToken);

                        // Write out the manifest
                        aesEncryptor.PrepareCryptoStream(outputStream);
                        // GetBuffer exposes the whole backing array, so the length is limited to
                        // sizeOfManifest. The cipher stream stays open, so the file data below
                        // continues the same encrypted stream.
                        await aesEncryptor.EncryptToStreamAsync(memory.GetBuffer(), 0, (int)sizeOfManifest, cancellationToken);
                    }

                    // Write out files
                    tempFileScratchPad.Seek(0, SeekOrigin.Begin);

                    Byte[] buffer = new Byte[8192];
                    int bytesJustRead;
                    // The scratch pad is copied from its start, so offsets recorded during staging
                    // count from the first byte after the manifest in the plaintext.
                    while ((bytesJustRead = await tempFileScratchPad.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await aesEncryptor.EncryptToStreamAsync(buffer, 0, bytesJustRead, cancellationToken);
                        UpdateProgress(bytesJustRead);
                    }
                    // Flushes the remaining ciphertext into outputStream. outputStream has to stay
                    // open afterwards because it is read back below.
                    aesEncryptor.FinalizeEncryptionToStream();

                    // Get HMAC and write to stream.
                    // calculate how many bytes of hmac we should calculate
                    var bytesToProcess = sizeOfManifest + 256 + 16;
                    // Adds the full output length to the progress denominator before the hashing
                    // pass.
                    _totalByteEstimate += outputStream.Position;
                    outputStream.Seek(positionOfBinaryPayload, SeekOrigin.Begin);

                    // The header HMAC is keyed with the same AES key that was used for each file's
                    // Integrity value.
                    using (var hmacGenerator = new HmacGenerator(aesEncryptor.GetKey()))
                    {
                        // Hashes sizeOfManifest + 256 + 16 bytes from the payload start; e.g. a
                        // 10,000-byte manifest gives 10,272 bytes, read as 8,192 then 2,080. File
                        // data past that range is covered only by each file's own Integrity. The
                        // loop also stops if the stream ends first.
                        while (bytesToProcess > 0 &&
                            (bytesJustRead = await outputStream.ReadAsync(buffer, 0, (int)Math.Min(buffer.Length, bytesToProcess), cancellationToken)) > 0)
                        {
                            bytesToProcess -= bytesJustRead;
                            hmacGenerator.HashBytes(buffer, 0, bytesJustRead);
                            UpdateProgress(bytesJustRead);
                        }

                        var encodedHmac = Convert.ToBase64String(hmacGenerator.GetFinalHash());
                        // Overwriting spaces inside the header keeps its length unchanged, so
                        // positionOfBinaryPayload and the payload bytes stay where they were.
                        outputStream.Seek(positionOfHmac, SeekOrigin.Begin);

                        _trace.Debug("HMAC: " + encodedHmac);
                        var hmacToWrite2 = System.Text.Encoding.ASCII.GetBytes(encodedHmac);
                        await outputStream.WriteAsync(hmacToWrite2, 0, hmacToWrite2.Length, cancellationToken);

                        // And put it back.
                        outputStream.Seek(0, SeekOrigin.End);
                    }
                }
            }

            _trace.Info("Writing SIOKIT operation completed.");
        }

        /// <summary>
        /// Any CompressionOpt other than CompressUsingStandardGz, including DoNotCompress, is
        /// copied raw.
        /// </summary>
        private async Task WriteFileToScratchPadAsync(Stream scratchPad, AesEncryptor aesEncryptor, IManifestFile manifestFile, CancellationToken cancellationToken)
        {
            if (scratchPad == null) throw new ArgumentNullException(nameof(scratchPad));
            if (aesEncryptor == null) throw new ArgumentNullException(nameof(aesEncryptor));
            if (manifestFile == null) throw new ArgumentNullException(nameof(manifestFile));

            if (manifestFile.CompressionOpt == CompressionOption.CompressUsingStandardGz)
            {
                await WriteAndCompressFileToScratchPadAsync(scratchPad, aesEncryptor, manifestFile, cancellationToken);
            }
            else
            {
                await WriteNoCompressFileToScratchPadAsync(scratchPad, aesEncryptor, manifestFile, cancellationToken);
            }
        }

        /// <summary>
        /// Offset is taken before writing and length after, so LengthInSiokit is the compressed
        /// size. gzip writes through the HmacStream into the scratch pad, so Integrity is an HMAC
        /// of the compressed bytes.
        /// </summary>
        private async Task WriteAndCompressFileToScratchPadAsync(Stream scratchPad, AesEncryptor aesEncryptor, IManifestFile manifestFile, CancellationToken cancellationToken)
        {
            // Guards UpdateProgress's division; WriteToStreamAsync sets this field before any file
            // is staged.
            if (_totalByteEstimate == 0)
            {
                throw new InvalidOperationException("_totalByteEstimate cannot be zero");
            }

            // record the file start in the siokit.
            manifestFile.OffsetInSiokit = scratchPad.Position;

            using (var hmac = new HmacStream(scratchPad, aesEncryptor.GetKey()))
            using (var manifestFileReader = await ManifestFileReaderStream.Create(manifestFile))
            using (var gzip = new GZipStream(hmac, CompressionLevel.Fastest, leaveOpen: true))
            {
                Byte[] buffer = new Byte[8192];
                int bytesJustRead;
                while ((bytesJustRead = await manifestFileReader.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                {
                    await gzip.WriteAsync(buffer, 0, bytesJustRead, cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    // Counts uncompressed bytes read from the source, matching the original-size
                    // estimate.
                    UpdateProgress(bytesJustRead);
                }

                await gzip.FlushAsync();
                // Closing gzip before GetHmac pushes its trailer through the HMAC stream, so the
                // trailer is both hashed and counted in the length. leaveOpen keeps the HMAC
                // stream usable afterwards.
                gzip.Close();

                // Base64encode the HMAC and store it in the manifest.
                var hmacBytes = hmac.GetHmac();
                manifestFile.Integrity = Convert.ToBase64String(hmacBytes);

                manifestFile.LengthInSiokit = scratchPad.Position - manifestFile.OffsetInSiokit;
            }
        }

        private async Task WriteNoCompressFileToScratchPadAsync(Stream scratchPad, AesEncryptor aesEncryptor, IManifestFile manifestFile, CancellationToken cancellationToken)
        {
            if (_totalByteEstimate == 0)
            {
                throw new InvalidOperationException("_totalByteEstimate cannot be zero");
            }

            // record the file start in the siokit.
            manifestFile.OffsetInSiokit = scratchPad.Position;
            // Length comes from OriginalFileSize, not from the bytes copied, so the two must agree
            // for the recorded lengths to line up with the staged data.
            manifestFile.LengthInSiokit = manifestFile.OriginalFileSize;

            using (var hmacGenerator = new HmacGenerator(aesEncryptor.GetKey()))
            using (var manifestFileReader = await ManifestFileReaderStream.Create(manifestFile))
            {
                Byte[] buffer = new Byte[8192];
                int bytesJustRead;
                while ((bytesJustRead = await manifestFileReader.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                {
                    // The HMAC is fed exactly the bytes written to the scratch pad, so Integrity
                    // covers the raw file.
                    hmacGenerator.HashBytes(buffer, 0, bytesJustRead);
                    await scratchPad.WriteAsync(buffer, 0, bytesJustRead, cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    UpdateProgress(bytesJustRead);
                }

                // Base64encode the HMAC and store it in the manifest.
                var hmacBytes = hmacGenerator.GetFinalHash();
                manifestFile.Integrity = Convert.ToBase64String(hmacBytes);
            }
        }

        private void UpdateProgress(int bytesJustProcessed)
        {
            // Bytes are counted only while a handler is attached, so a handler added mid-write
            // sees a lower percentage.
            if (OnProgress != null)
            {
                _bytesProcessedThusFar += bytesJustProcessed;

                var now = DateTime.UtcNow;
                // Limits events to one per 500 ms; bytes processed in between are still added to
                // the running total.
                if (now.Subtract(_lastProgressUpdate).TotalMilliseconds >= 500)
                {
                    // Capped at 100; e.g. 1,500 bytes of a 2,000 estimate reports 75.0. The
                    // multiplication by 100 happens in long arithmetic before the conversion to
                    // double.
                    var progressPercentage = Math.Min(100.0, (double)(_bytesProcessedThusFar * 100) / (double)_totalByteEstimate);
                    OnProgress.Invoke(progressPercentage);
                    _lastProgressUpdate = now;
                }
            }
        }
    }
}
