/*
 * Uploads every file listed by a manifest reader to a remote upload service. The work runs in a
 * fixed order: each file is read locally and hashed, and gzip files are compressed into a
 * temporary file; then the protocol is negotiated, a session is opened, and each file is
 * announced, sent in fragments and confirmed before the session is closed with a status. The steps
 * share state through instance fields: the per-file list, the session id, the fragment size and
 * buffer, and byte counters that drive progress. Every remote call is retried with a growing,
 * capped delay, and between steps the pause token is checked so the server is told of a pause
 * before the upload waits.
 */
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Siokit.Common;
using GartaTro.Collector.Siokit.Common.Interfaces;
using GartaTro.Collector.Siokit.Common.Models;
using GartaTro.Collector.Siokit.Common.Utility;
using GartaTro.Consumer.Uploader.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Consumer.Uploader
{
    public class UploaderWebService : IUploaderWebService, IDisposable
    {
        /// <summary>
        /// One entry per manifest file, in manifest order, filled by PrepareManifestFile and walked
        /// by SendFiles; entries may own a temp file, and the list is emptied only by Dispose.
        /// </summary>
        private readonly List<PreprocessedFile> _preprocessedFiles = new List<PreprocessedFile>();

        private readonly ITrace _trace;
        private readonly IPlatformInfo _platformInfo;
        private readonly IUploaderServiceClientApi _api;
        private readonly UploaderWebServiceOptions _options;

        /// <summary>
        /// Time of the last byte-based report; UpdateProgress reports again only once at least 500
        /// ms have passed since it.
        /// </summary>
        private DateTime _lastProgressUpdate = DateTime.UtcNow;
        /// <summary>
        /// Denominator for byte-based progress: twice the original manifest size during
        /// preparation, then twice the bytes to send. PrepareManifestLocally rejects zero or
        /// negative values, which keeps the division in UpdateProgress away from zero.
        /// </summary>
        private long _totalByteEstimate;
        /// <summary>
        /// Counts bytes read during preparation, is reset to _totalBytesToSend when preparation
        /// ends, then grows with each fragment sent.
        /// </summary>
        private long _bytesProcessedThusFar;
        /// <summary>
        /// Sum of the per-file sizes to send: the compressed size for gzip files and the original
        /// size for the others. It is also sent as TotalSizeOfFiles at session start, so
        /// preparation must finish first.
        /// </summary>
        private long _totalBytesToSend;
        /// <summary>
        /// Set by SendStartSession; until then it is null, and any pause or end request sent
        /// earlier carries that null.
        /// </summary>
        private string _session;
        private int _maxFragmentSize;
        /// <summary>
        /// Holds one fragment and is reused for every fragment request; it is refilled only after
        /// the previous fragment's send and retries have finished.
        /// </summary>
        private byte[] _buffer;

        /// <summary>
        /// Percentage reported once the session is open; byte-based progress adds up to 80 points
        /// on top of it.
        /// </summary>
        private const double initProgress = 20.0;
        /// <summary>
        /// Trace, platform info and API are required; a null options argument falls back to the
        /// shared DEFAULT instance.
        /// </summary>
        public UploaderWebService(ITrace trace, IPlatformInfo platformInfo, IUploaderServiceClientApi api, UploaderWebServiceOptions options = null)
        {
            _trace = trace ?? throw new ArgumentNullException(nameof(trace));
            _platformInfo = platformInfo ?? throw new ArgumentNullException(nameof(platformInfo));
            _api = api ?? throw new ArgumentNullException(nameof(api));
            _options = options;
            if (_options == null) _options = UploaderWebServiceOptions.DEFAULT;
        }

        /// <summary>
        /// Receives fixed milestones (2, 4, 16, 20 and 100) from UploadAsync plus throttled
        /// byte-based values from UpdateProgress.
        /// </summary>
        public event OnProgressEvent OnProgress;

        /// <summary>
        /// Local preparation must run first, because it fills the file list and _totalBytesToSend
        /// that the start-session request and the file sends depend on. Only collectorId and the
        /// reader are checked for null; projectName and the key are passed on as given.
        /// </summary>
        public async Task UploadAsync(
            string projectName,
            string collectorId,
            string base64EncodedPrivateKey,
            ISiokitManifestReader siokitManifestReader,
            PauseToken pauseToken,
            CancellationToken cancellationToken)
        {
            if (collectorId == null) throw new ArgumentNullException(nameof(collectorId));
            if (siokitManifestReader == null) throw new ArgumentNullException(nameof(siokitManifestReader));
            // Lets a cancellation that happens before a server session exists skip the end
            // request.
            bool sessionOpen = false;
            try
            {
                OnProgress?.Invoke(2);
                await PrepareManifestLocally(siokitManifestReader, pauseToken, cancellationToken);
                OnProgress?.Invoke(4);

                cancellationToken.ThrowIfCancellationRequested();
                await SendNegotiateProtocol(pauseToken, cancellationToken);
                OnProgress?.Invoke(16);

                cancellationToken.ThrowIfCancellationRequested();
                await SendStartSession(projectName, collectorId, base64EncodedPrivateKey, siokitManifestReader, pauseToken, cancellationToken);
                OnProgress?.Invoke(initProgress);
                sessionOpen = true;

                cancellationToken.ThrowIfCancellationRequested();
                await SendFiles(pauseToken, cancellationToken);

                cancellationToken.ThrowIfCancellationRequested();
                await EndSession(SessionUploadStatus.Success);
                OnProgress?.Invoke(100);
            }
            catch (OperationCanceledException)
            {
                // A cancellation after the session opened is reported as UserCancelled before it
                // is rethrown.
                if (sessionOpen)
                {
                    await EndSession(SessionUploadStatus.UserCancelled);
                }
                throw;
            }
            catch (Exception)
            {
                // Any other failure, even one before the session opens, sends an Error end
                // request. EndSession does not throw when its calls fail, so the original
                // exception is still the one rethrown.
                await EndSession(SessionUploadStatus.Error);
                throw;
            }
        }

        /// <summary>
        /// Bytes are counted only while someone is subscribed. Calls that land inside the 500 ms
        /// window are not reported, but their bytes still go into the next report.
        /// </summary>
        private void UpdateProgress(int bytesJustProcessed)
        {
            if (OnProgress != null)
            {
                _bytesProcessedThusFar += bytesJustProcessed;
                var now = DateTime.UtcNow;
                if (now.Subtract(_lastProgressUpdate).TotalMilliseconds >= 500)
                {
                    // Example: with an estimate of 1,000 and 250 bytes processed, the value is 20
                    // + 250 * 80 / 1000 = 40; the result never exceeds 100.
                    double percent = Math.Min(100, initProgress + (_bytesProcessedThusFar * 80.0 / _totalByteEstimate));
                    OnProgress(percent);
                    _lastProgressUpdate = now;
                }
            }
        }

        /// <summary>
        /// Offers only protocol "1.0". A failed call is retried up to MAX_RETRIES_CONNECTING times,
        /// and a value of zero or less skips the call and throws the connect failure at once.
        /// </summary>
        private async Task SendNegotiateProtocol(PauseToken pauseToken, CancellationToken cancellationToken)
        {
            var request = new NegotiateProtocolRequest
            {
                Client = "Uploader Client " + _platformInfo.Collector,
                SupportedProtocols = new List<SupportedProtocol>
                {
                    new SupportedProtocol
                    {
                        version = "1.0"
                    }
                }
            };

            int retries = 0;
            while (retries < _options.MAX_RETRIES_CONNECTING)
            {
                NegotiateProtocolResponse response = null;
                try
                {
                    response = await _api.NegotiateProtocol(request, cancellationToken);
                }
                catch (Exception ex)
                {
                    _trace.Error("NegotiateProtocol failed on attempt " + (retries + 1), ex);
                    // Before each retry the pause is handled and cancellation is checked; then the
                    // delay grows with the attempt number.
                    await WaitForPause(pauseToken, cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    await Task.Delay(GetRetryWaitMilliseconds(retries), cancellationToken);
                    retries++;
                    continue;
                }

                _trace.Info("Server: " + response.Server + ", Protocol: " + response.UseProtocol);
                // Only an exact "1.0" is accepted; this exception leaves the loop, so an
                // unsupported protocol is not retried.
                if (response.UseProtocol.CompareTo("1.0") != 0)
                {
                    throw new UploaderWebServiceException("The uploader web service protocol " + response.UseProtocol + " is not supported with this version of the collector.");
                }
                return; // done!
            }
            throw new UploaderWebServiceException("Failed to connect with uploader web service.");
        }

        /// <summary>
        /// Reads _totalBytesToSend, so the total is correct only after PrepareManifestLocally has
        /// run. The timestamp uses the invariant culture, second precision and a literal trailing
        /// Z.
        /// </summary>
        private StartUploadSessionRequest BuildStartUploadSessionRequest(string projectName, string collectorId, string base64EncodedPrivateKey, ISiokitManifestReader siokitManifestReader)
        {
            var utcNow = DateTime.UtcNow;
            var protocol = "1.0";
            // The signature is computed from the same protocol string and time that are sent.
            var auth = new WebServiceSessionAuth(collectorId, utcNow, protocol, base64EncodedPrivateKey);
            var request = new StartUploadSessionRequest
            {
                Protocol = protocol,
                Timestamp = utcNow.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "Z",
                CollectorId = collectorId,
                Signature = auth.GenerateSignature(),
                ProjectType = siokitManifestReader.GetAssetType(),
                ProjectName = projectName,
                NumberOfFiles = siokitManifestReader.GetCountOfFiles(),
                TotalSizeOfFiles = _totalBytesToSend,
            };
            return request;
        }

        /// <summary>
        /// The request, including its timestamp and signature, is built once and resent unchanged
        /// on every retry. On success, a server fragment size above MAX_FRAGMENT_SIZE is cut to
        /// that maximum, a positive size within it is kept, and zero or a negative size fails
        /// without retry. Example: a server size of 8,000,000 with a maximum of 4,000,000 gives
        /// 4,000,000.
        /// </summary>
        private async Task SendStartSession(string projectName, string collectorId, string base64EncodedPrivateKey, ISiokitManifestReader siokitManifestReader, PauseToken pauseToken, CancellationToken cancellationToken)
        {
            var request = BuildStartUploadSessionRequest(projectName, collectorId, base64EncodedPrivateKey, siokitManifestReader);

            int retries = 0;
            while (retries < _options.MAX_RETRIES_CONNECTING)
            {
                StartUploadSessionResponse response = null;
                try
                {
                    response = await _api.StartUploadSession(request, cancellationToken);
                }
                catch (Exception ex)
                {
                    _trace.Error("StartUploadSession failed on attempt " + (retries + 1), ex);
                    await WaitForPause(pauseToken, cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    await Task.Delay(GetRetryWaitMilliseconds(retries), cancellationToken);
                    retries++;
                    continue;
                }

                _session = response.Session;

                if (response.FragmentMaxSize > _options.MAX_FRAGMENT_SIZE)
                {
                    _trace.Warn($"Server request fragment size of {response.FragmentMaxSize} that exceeds our maximum.");
                    _maxFragmentSize = _options.MAX_FRAGMENT_SIZE;
                }
                else if (response.FragmentMaxSize > 0)
                {
                    // The value is positive and no larger than MAX_FRAGMENT_SIZE, which is stored
                    // in an int field without a cast, so this cast cannot truncate.
                    _maxFragmentSize = (int)response.FragmentMaxSize;
                }
                else
                {
                    throw new UploaderWebServiceException($"Server returned an invalid max fragment size of {response.FragmentMaxSize}");
                }

                if (_session == null)
                {
                    // This check runs after the fragment size has been applied, and a null session
                    // is not retried.
                    throw new UploaderWebServiceException("Server returned a NULL session");
                }

                _trace.Info("Session: " + _session);
                _trace.Info($"Max fragment size: {_maxFragmentSize}");
                // Allocated once per session; each fragment read fills at most this many bytes.
                _buffer = new byte[_maxFragmentSize];
                return; // done!
            }
            throw new UploaderWebServiceException("Failed to establish session with uploader web service.");
        }

        /// <summary>
        /// Files go out one at a time in preparation order. A failure on any file ends the loop,
        /// and the exception reaches UploadAsync, which ends the session with Error.
        /// </summary>
        private async Task SendFiles(PauseToken pauseToken, CancellationToken cancellationToken)
        {
            foreach (var preprocessedFile in _preprocessedFiles)
            {
                await SendFile(preprocessedFile, pauseToken, cancellationToken);
                await WaitForPause(pauseToken, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Each file is announced, sent and confirmed in that order; the file id returned by the
        /// announce step is needed by the other two.
        /// </summary>
        private async Task SendFile(PreprocessedFile fileToSend, PauseToken pauseToken, CancellationToken cancellationToken)
        {
            await PrepareToSendFile(fileToSend, pauseToken, cancellationToken);
            await WaitForPause(pauseToken, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            await UploadFileFragments(fileToSend, pauseToken, cancellationToken);
            await WaitForPause(pauseToken, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            await NotifyFileUploadComplete(fileToSend, pauseToken, cancellationToken);
        }

        /// <summary>
        /// Announces the name, type, size, compression flag and the hash computed during
        /// preparation; for gzip files the size and hash describe the compressed bytes. An
        /// OperationCanceledException is retried like any other failure unless the caller's own
        /// token was cancelled.
        /// </summary>
        private async Task PrepareToSendFile(PreprocessedFile fileToSend, PauseToken pauseToken, CancellationToken cancellationToken)
        {
            var request = new PrepareForFileUploadRequest
            {
                Session = _session,
                Filename = fileToSend._manifestFile.ManifestFilename,
                FileType = fileToSend._manifestFile.ManifestType,
                FileSize = fileToSend._bytesToSend,
                IsCompressed = (fileToSend._manifestFile.CompressionOpt == CompressionOption.CompressUsingStandardGz),
                Integrity = fileToSend._manifestFile.Integrity,
            };

            _trace.Info("Uploading file " + request.Filename);

            int retries = 0;
            while (retries < _options.MAX_RETRIES_UPLOADING)
            {
                PrepareForFileUploadResponse response = null;
                try
                {
                    response = await _api.PrepareForFileUpload(request, cancellationToken);
                }
                catch (OperationCanceledException operationCanceledException)
                {
                    // In rare cases like canceled request, maybe because a timeout was reached by the target.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        // Throw the cancellation initially triggered, because the cancellation was triggered by the user
                        throw;
                    }
                    else
                    {
                        // Reaching this line means the caller's token was not cancelled.
                        // Task.Delay below still stops if the caller cancels while it waits.
                        _trace.Error("PrepareForFileUpload failed on attempt " + (retries + 1) + ". Timeout exception was thrown by the target.", operationCanceledException);
                        await WaitForPause(pauseToken, cancellationToken);
                        await Task.Delay(GetRetryWaitMilliseconds(retries), cancellationToken);
                        retries++;
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    _trace.Error("PrepareForFileUpload failed on attempt " + (retries + 1), ex);
                    await WaitForPause(pauseToken, cancellationToken);
                    await Task.Delay(GetRetryWaitMilliseconds(retries), cancellationToken);
                    retries++;
                    continue;
                }

                // A missing file id fails at once without retrying.
                if (response.FileId == null)
                {
                    throw new UploaderWebServiceException("Server returned a NULL FileId");
                }
                // Stored on the entry so UploadFileFragments and NotifyFileUploadComplete can name
                // the file on the server.
                fileToSend._fileId = response.FileId;
                return; // done
            }
            throw new UploaderWebServiceException("Maximum retries reached uploading to web service.");
        }

        /// <summary>
        /// Gzip files are read from the temp file made during preparation; the others are reopened
        /// from the manifest. Exactly _bytesToSend bytes are sent, in fragments numbered from 0,
        /// and a stream that ends early throws. Example: 10,000 bytes with a 4,096-byte buffer
        /// gives fragments of 4,096, 4,096 and 1,808 bytes, numbered 0, 1 and 2.
        /// </summary>
        private async Task UploadFileFragments(PreprocessedFile fileToSend, PauseToken pauseToken, CancellationToken cancellationToken)
        {
            long bytesToSend = fileToSend._bytesToSend;
            int sequence = 0;
            using (var stream = (Stream)fileToSend._tempFile ?? await ManifestFileReaderStream.Create(fileToSend._manifestFile))
            {
                // Ownership of the temp file moves to this using block, so
                // PreprocessedFile.Dispose will not dispose it again. Because it was opened with
                // DeleteOnClose, disposing it here deletes it.
                fileToSend._tempFile = null;
                // Starts reading at byte 0 whichever stream was chosen; either stream must support
                // seeking.
                stream.Seek(0, SeekOrigin.Begin);
                while (bytesToSend > 0)
                {
                    // create fragment
                    int bytesJustRead = await stream.ReadAsync(_buffer, 0, _buffer.Length, cancellationToken);
                    if (bytesJustRead <= 0)
                    {
                        throw new InvalidOperationException("Reading file " + fileToSend._manifestFile.ManifestFilename + " returned fewer bytes than expected.");
                    }

                    // The request refers to the shared _buffer rather than a copy, and Length says
                    // how many of its bytes are valid.
                    var request = new UploadFileFragmentRequest
                    {
                        Session = _session,
                        FileId = fileToSend._fileId,
                        Sequence = sequence++,
                        Buffer = _buffer,
                        Length = bytesJustRead
                    };

                    await SendUploadFragmentRequest(request, fileToSend, pauseToken, cancellationToken);
                    await WaitForPause(pauseToken, cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();

                    // successful so update
                    bytesToSend -= bytesJustRead;

                    // Counted only after the fragment was accepted, so retries of the same
                    // fragment are not counted twice.
                    UpdateProgress(bytesJustRead);
                }
            }
        }

        /// <summary>
        /// The same request object, with the same sequence number, is resent on each retry, so a
        /// fragment that failed is sent again under its original position.
        /// </summary>
        private async Task SendUploadFragmentRequest(UploadFileFragmentRequest request, PreprocessedFile fileToSend, PauseToken pauseToken, CancellationToken cancellationToken)
        {
            int retries = 0;
            while (retries < _options.MAX_RETRIES_UPLOADING)
            {
                try
                {
                    await _api.UploadFileFragment(request, cancellationToken);
                }
                catch (Exception ex)
                {
                    _trace.Error("UploadFileFragment failed on attempt " + (retries + 1), ex);
                    await WaitForPause(pauseToken, cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    await Task.Delay(GetRetryWaitMilliseconds(retries), cancellationToken);
                    retries++;
                    continue;
                }
                // success
                return; // done
            }
            throw new UploaderWebServiceException("Maximum retries reached uploading to web service.");
        }

        /// <summary>
        /// Confirms to the server that all fragments of the file id were sent; retried the same way
        /// as the fragment sends.
        /// </summary>
        private async Task NotifyFileUploadComplete(PreprocessedFile fileToSend, PauseToken pauseToken, CancellationToken cancellationToken)
        {
            var request = new FileUploadCompleteRequest
            {
                Session = _session,
                FileId = fileToSend._fileId,
            };
            int retries = 0;
            while (retries < _options.MAX_RETRIES_UPLOADING)
            {
                try
                {
                    await _api.FileUploadComplete(request, cancellationToken);
                }
                catch (Exception ex)
                {
                    _trace.Error("FileUploadComplete failed on attempt " + (retries + 1), ex);
                    await WaitForPause(pauseToken, cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    await Task.Delay(GetRetryWaitMilliseconds(retries), cancellationToken);
                    retries++;
                    continue;
                }
                _trace.Info("File " + fileToSend._manifestFile.ManifestFilename + " uploaded.");
                return; // done
            }
            throw new UploaderWebServiceException("Maximum retries reached uploading to web service.");
        }

        /// <summary>
        /// Ignores the caller's cancellation and pause: the call and the retry delays both use
        /// CancellationToken.None, so it runs to completion even after a user cancel. When every
        /// retry fails it only logs and returns.
        /// </summary>
        private async Task EndSession(SessionUploadStatus status)
        {
            _trace.Info($"UploadStatus: {status}");
            var request = new EndUploadSessionRequest
            {
                UploadStatus = status,
                Session = _session
            };
            int retries = 0;
            while (retries < _options.MAX_RETRIES_UPLOADING)
            {
                try
                {
                    // NOT canceable!
                    await _api.EndUploadSession(request, CancellationToken.None);
                }
                catch (Exception ex)
                {
                    _trace.Error("EndUploadSession failed on attempt " + (retries + 1), ex);
                    await Task.Delay(GetRetryWaitMilliseconds(retries), CancellationToken.None);
                    retries++;
                    continue;
                }
                _trace.Info("Session closed");
                return; // done
            }
            _trace.Error("Maximum retries reached uploading to web service");
        }

        /// <summary>
        /// The first estimate is twice the original total, so reading the files moves the
        /// byte-based value from 20 up to 60. After all files are read, the counter and estimate
        /// are rebased on the real bytes to send. Example: 1,000 original bytes compressed to 400
        /// give up to 20 + 1000 * 80 / 2000 = 60 during preparation; then the counter is 400 and
        /// the estimate 800, so uploading runs from 20 + 400 * 80 / 800 = 60 to 100.
        /// </summary>
        private async Task PrepareManifestLocally(ISiokitManifestReader siokitManifestReader, PauseToken pauseToken, CancellationToken cancellationToken)
        {
            _trace.Info("Preparing files for upload...");
            _totalByteEstimate = 2 * siokitManifestReader.GetOriginalSizeOfFiles();
            // Fails before any file is read when the manifest reports a total of zero or less.
            if (_totalByteEstimate <= 0)
            {
                throw new InvalidOperationException($"Invalid size of files in manifest: {siokitManifestReader.GetOriginalSizeOfFiles()}");
            }
            foreach (var manifestFile in siokitManifestReader.GetManifestFiles())
            {
                await PrepareManifestFile(manifestFile, pauseToken, cancellationToken);
                // After each file, cancellation is checked and then any pause is handled.
                cancellationToken.ThrowIfCancellationRequested();
                await WaitForPause(pauseToken, cancellationToken);
            }
            _bytesProcessedThusFar = _totalBytesToSend;
            _totalByteEstimate = 2 * _totalBytesToSend;
            if (_totalByteEstimate <= 0)
            {
                throw new InvalidOperationException($"Invalid size of data to send in manifest: {_totalBytesToSend}");
            }
        }

        /// <summary>
        /// The entry is added to the list before it is prepared, so a file whose preparation fails
        /// is still disposed, along with any temp file, by Dispose.
        /// </summary>
        private async Task PrepareManifestFile(IManifestFile manifestFile, PauseToken pauseToken, CancellationToken cancellationToken)
        {
            _trace.Info("Preparing file " + manifestFile.ManifestFilename + " ...");
            PreprocessedFile preprocessedFile = new PreprocessedFile(manifestFile);
            _preprocessedFiles.Add(preprocessedFile);
            if (manifestFile.CompressionOpt == CompressionOption.CompressUsingStandardGz)
            {
                await PrepareManifestFileToBeCompressed(preprocessedFile, pauseToken, cancellationToken);
            }
            else
            {
                await PrepareManifestFileUncompressed(preprocessedFile, pauseToken, cancellationToken);
            }
        }

        /// <summary>
        /// Gzip output passes through a SHA-256 wrapper into a randomly named temp file that is
        /// deleted when closed. As a result, the size to send and the Integrity value describe the
        /// compressed bytes, not the original ones.
        /// </summary>
        private async Task PrepareManifestFileToBeCompressed(PreprocessedFile pre, PauseToken pauseToken, CancellationToken cancellationToken)
        {
            var tempFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            pre._tempFile = new FileStream(tempFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 8192, FileOptions.DeleteOnClose);
            using (var original = await ManifestFileReaderStream.Create(pre._manifestFile))
            using (var hashStream = new Sha256Stream(pre._tempFile))
            {
                // leaveOpen lets disposing the GZipStream flush its final block into the wrapper
                // without disposing it, so Position and the hash can be read afterwards.
                using (var gzip = new GZipStream(hashStream, CompressionMode.Compress, leaveOpen: true))
                {
                    var buffer = new Byte[8192];
                    while (true)
                    {
                        int bytesJustRead = await original.ReadAsync(buffer, 0, buffer.Length, cancellationToken);
                        if (bytesJustRead <= 0)
                        {
                            // EOF
                            break;
                        }
                        await gzip.WriteAsync(buffer, 0, bytesJustRead, cancellationToken);
                        // Progress counts original bytes read, not compressed bytes written.
                        UpdateProgress(bytesJustRead);
                        await WaitForPause(pauseToken, cancellationToken);
                    }
                }
                // The wrapper's position after the gzip stream closes is taken as the compressed
                // size.
                _totalBytesToSend += hashStream.Position;
                pre._bytesToSend = hashStream.Position;
                pre._manifestFile.Integrity = Convert.ToBase64String(hashStream.GetFinalHash());
            }
            // Rewound so UploadFileFragments reads the compressed data from its start.
            pre._tempFile.Seek(0, SeekOrigin.Begin);
        }

        /// <summary>
        /// Reads the file only to hash it. The size to send comes from the manifest's
        /// OriginalFileSize, not from the count of bytes read here.
        /// </summary>
        private async Task PrepareManifestFileUncompressed(PreprocessedFile pre, PauseToken pauseToken, CancellationToken cancellationToken)
        {
            using (var hash = new Sha256Generator())
            using (var original = await ManifestFileReaderStream.Create(pre._manifestFile))
            {
                var buffer = new Byte[8192];
                while (true)
                {
                    int bytesJustRead = await original.ReadAsync(buffer, 0, buffer.Length, cancellationToken);
                    if (bytesJustRead <= 0)
                    {
                        // EOF
                        break;
                    }
                    hash.HashBytes(buffer, 0, bytesJustRead);
                    UpdateProgress(bytesJustRead);
                    await WaitForPause(pauseToken, cancellationToken);
                }
                _totalBytesToSend += pre._manifestFile.OriginalFileSize;
                pre._bytesToSend = pre._manifestFile.OriginalFileSize;
                pre._manifestFile.Integrity = Convert.ToBase64String(hash.GetFinalHash());
                original.Seek(0, SeekOrigin.Begin);
            }
        }

        private int GetRetryWaitMilliseconds(int attempts)
        {
            // The wait grows linearly with the attempt number and is capped at the configured
            // maximum. With a first pause of 2 and a maximum of 5, attempts 0, 1, 2 and 3 give 2,
            // 4, 5 and 5 seconds, returned in milliseconds.
            int seconds = (attempts + 1) * _options.FIRST_PAUSE_IN_SECONDS_BETWEEN_RETRIES;
            return 1000 * (seconds > _options.MAX_PAUSE_IN_SECONDS_BETWEEN_RETRIES ? _options.MAX_PAUSE_IN_SECONDS_BETWEEN_RETRIES : seconds);
        }

        /// <summary>
        /// Does nothing unless the token is paused. Otherwise the server is told of the pause, and
        /// the method then waits until the token resumes; that wait takes no cancellation token. If
        /// a pause request fails after the user has already resumed, the method returns at once. If
        /// every retry fails, it returns without waiting for resume.
        /// </summary>
        private async Task WaitForPause(PauseToken pauseToken, CancellationToken cancellationToken)
        {
            if (pauseToken.IsPaused)
            {
                _trace.Info("User has paused the upload.");
                var request = new PauseSessionRequest
                {
                    Session = _session
                };
                int retries = 0;
                while (retries < _options.MAX_RETRIES_UPLOADING)
                {
                    try
                    {
                        await _api.PauseSession(request, cancellationToken);
                    }
                    catch (Exception ex)
                    {
                        // Checked before retrying, so a resume during a failing pause request ends
                        // the loop without calling the server again.
                        if (!pauseToken.IsPaused)
                        {
                            break; // done
                        }
                        _trace.Error($"PauseSession() request, failed on attempt {retries + 1}", ex);
                        cancellationToken.ThrowIfCancellationRequested();
                        await Task.Delay(GetRetryWaitMilliseconds(retries), cancellationToken);
                        retries++;
                        continue;
                    }
                    await pauseToken.WaitWhilePausedAsync();
                    _trace.Info("User has resumed the upload.");
                    break; // done
                }
            }
        }

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Disposes every prepared file, which closes and so deletes any temp file that no upload
        /// has taken over; later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    foreach (var p in _preprocessedFiles)
                    {
                        p.Dispose();
                    }
                    _preprocessedFiles.Clear();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Per-file state handed from preparation to sending: the temp file (gzip files only), the
        /// byte count from preparation, and the file id from the server's announce response.
        /// </summary>
        private class PreprocessedFile : IDisposable
        {
            public readonly IManifestFile _manifestFile;
            /// <summary>
            /// Set only for gzip files and set to null by UploadFileFragments when it takes the
            /// stream over.
            /// </summary>
            public FileStream _tempFile;
            /// <summary>
            /// Compressed size for gzip files and OriginalFileSize for the others;
            /// UploadFileFragments sends exactly this many bytes.
            /// </summary>
            public long _bytesToSend;
            public string _fileId;

            public PreprocessedFile(IManifestFile manifestFile)
            {
                _manifestFile = manifestFile ?? throw new ArgumentNullException(nameof(manifestFile));
            }

            #region IDisposable Support
            private bool disposedValue = false; // To detect redundant calls

            /// <summary>
            /// Releases the temp file only if it is still held here, so a stream already consumed
            /// by an upload is not disposed twice.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        if (_tempFile != null)
                        {
                            _tempFile.Dispose();
                            _tempFile = null;
                        }
                    }
                    disposedValue = true;
                }
            }

            public void Dispose()
            {
                Dispose(true);
            }
            #endregion
        }

        #endregion
    }
}
