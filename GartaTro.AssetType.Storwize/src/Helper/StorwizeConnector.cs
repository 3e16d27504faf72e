/*
 * Runs shell commands on a Storwize host over SSH and copies remote files to local temp files over
 * SCP. It keeps one cached client of each kind, created and connected on first use and each
 * guarded by its own lock. RunCommand gets the SSH client, races each command against a timeout,
 * and turns the exit status into a string, a null or an exception. It retries connection and
 * unexpected failures, closing the clients after connection errors. Download runs the SCP copy on
 * a worker task and retries with a short pause. Close drops both clients, so the next Get call
 * reconnects from the stored connection settings.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Storwize.Config;
using GartaTro.AssetType.Storwize.Contracts;
using GartaTro.AssetType.Storwize.Exceptions;
using GartaTro.AssetType.Storwize.Resources;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using GartaTro.Collector.Telemetry;
using Renci.SshNet;
using Renci.SshNet.Async;
using Renci.SshNet.Common;

namespace GartaTro.AssetType.Storwize.Helper
{
    [ExcludeFromCodeCoverage]
    public class StorwizeConnector : IStorwizeConnector, IDisposable
    {
        /// <summary>
        /// Separate locks let SSH commands and SCP downloads create, connect or close their own
        /// client without waiting on each other.
        /// </summary>
        private readonly object         _sshClientLock = new object();
        private readonly object         _scpClientLock = new object();
        private readonly ITrace         _trace;
        /// <summary>
        /// Built once in the constructor and reused whenever either client is rebuilt after Close.
        /// </summary>
        private readonly ConnectionInfo _conInfo;
        
        /// <summary>
        /// May be injected through the constructor or left null; it is then created lazily and
        /// replaced after each Close.
        /// </summary>
        private IStorwizeSshClient _storwizeSshClient;
        private ScpClient          _scpClient;
        
        private ITelemetryCollector Telemetry { get; }

        public StorwizeConnector(ITrace traceLog, StorwizeConfig config, IStorwizeSshClient storwizeSshClient, ITelemetryCollector telemetry)
        {
            Enforce.NotNull(traceLog, nameof(traceLog));
            Enforce.NotNull(config, nameof(config));
            // Host and user must contain non-blank text, but the password only has to be non-null,
            // so an empty password passes.
            Enforce.NotNullOrWhitespace(config.Host, nameof(config.Host));
            Enforce.NotNullOrWhitespace(config.User, nameof(config.User));
            Enforce.NotNull(config.Password, nameof(config.Password));

            _trace = traceLog;

            // A zero port is written back into the caller's config object as 22, so the change
            // stays visible outside this class.
            if (config.Port == 0)
            {
                // When not set this properly falls back to the default port 22.
                // So this is safe to do, but not ideal.
                config.Port = 22;
            }
            // The SSH library gets the config timeout and up to three attempts of its own,
            // separate from the retry loops below.
            _conInfo = new ConnectionInfo(config.Host, (int)config.Port, config.User, 
                                          new PasswordAuthenticationMethod(config.User, config.Password)) { 
                                              Timeout = config.ConnectionTimeout, RetryAttempts = 3};
            _storwizeSshClient = storwizeSshClient;
            // A null telemetry argument is replaced with a collector that discards events, so
            // later AddEvent calls need no null checks.
            Telemetry = telemetry ?? new VoidTelemetryCollector();
        }

        /// <summary>
        /// Passes a null SSH client, so the first command creates a StorwizeSshClient from the
        /// connection settings.
        /// </summary>
        public StorwizeConnector(ITrace traceLog, StorwizeConfig config, ITelemetryCollector telemetry) :
            this(traceLog, config, null, telemetry)
        {
        }

        /// <summary>
        /// Apart from RunCommand's failure paths, Dispose or this finalizer releases the clients.
        /// </summary>
        ~StorwizeConnector()
        {
            Close();
        }

        public void Dispose()
        {
            Close();
            // Close has already run, so the finalizer is suppressed to avoid a second Close during
            // collection.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Every failure to create or connect comes out as a Storwize exception. Authentication
        /// errors are kept apart so RunCommand can rethrow them at once instead of retrying.
        /// </summary>
        private  IStorwizeSshClient GetSshClient(CancellationToken cancellationToken)
        {
            try
            {
                lock (_sshClientLock)
                {
                    if (_storwizeSshClient == null)
                    {
                        // Only reached when nothing was injected or after Close set the field to
                        // null.
                        _storwizeSshClient = new StorwizeSshClient(_conInfo);
                    }

                    if (!_storwizeSshClient.IsConnected)
                    {
                        _storwizeSshClient.Connect();
                    }

                    return _storwizeSshClient;
                }
            }
            catch (SshAuthenticationException authException)
            {
                _trace.Warn("Failed to Authenticate", authException);
                throw new StorwizeAuthenticationException(Language.Authentication_Failed, authException);
            }
            catch (SocketException sockEx)
            {
                _trace.Error("Network Connectivity Problem", sockEx);
                // A socket timeout carries the TimeOut error code, so callers can tell a host that
                // did not answer from other connection failures.
                if (sockEx.SocketErrorCode == SocketError.TimedOut)
                {
                    throw new StorwizeConnectionException(StorwizeConnectionError.TimeOut, Language.Connect_TimedOut, sockEx);
                }
                else
                {
                    throw new StorwizeConnectionException(Language.Unable_To_Connect, sockEx);
                }
            }
            catch (Exception ex)
            {
                _trace.Error("Unexpected Error trying to Connect to SSH host", ex);
                throw new StorwizeConnectionException(Language.Connect_Exception, ex);
            }
        }
        private ScpClient GetScpClient(CancellationToken cancellationToken)
        {
            lock (_scpClientLock)
            {
                // Cancellation is checked inside the lock, before any connect, so a cancelled
                // download does not open a new SCP session.
                cancellationToken.ThrowIfCancellationRequested();
                if (_scpClient == null)
                {
                    _scpClient = new ScpClient(_conInfo);
                }

                if (!_scpClient.IsConnected)
                {
                    _scpClient.Connect();
                }

                return _scpClient;
            }
        }

        public async Task<string> RunCommand(string command, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool isOptional, uint commandTimeoutSecs = 30)
        {
            Enforce.NotNullOrWhitespace(command, nameof(command));
            cancellationToken.ThrowIfCancellationRequested();
            // Both steps are announced before the retry loop, so a retried command does not report
            // extra steps.
            StepProgressHandler progress = new StepProgressHandler(progressReport, 2, _trace);
            progress.NextStep("Connecting to SSH host...");
            // The loop runs attempts 0 through maxTries, so a command gets up to three attempts in
            // total.
            int      maxTries      = 2;
            Exception caughtEx      = null;
            progress.NextStep($"Executing {command}...");
            for (int attempt = 0; attempt <= maxTries; ++attempt)
            {
                try
                {
                    IStorwizeSshClient client = GetSshClient(cancellationToken);

                    using (SshCommand cmd = client.CreateCommand(command))
                    {
                        try
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            DateTime startTime = DateTime.UtcNow;
                            // The delay shares the caller's token. If the token is cancelled, the
                            // delay ends first and the timeout branch is taken; the check after
                            // CancelAsync then throws OperationCanceledException, so a
                            // cancellation is reported as cancellation, not as a timeout.
                            Task<string> task  = cmd.ExecuteAsync();
                            // We need the extra Task to cancel long running commands
                            if (await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(commandTimeoutSecs), cancellationToken)) != task)
                            {
                                // Timeout
                                TimeSpan elapsed = DateTime.UtcNow - startTime;
                                // Stops the remote command so it does not keep running after its
                                // result has been abandoned.
                                cmd.CancelAsync();
                                cancellationToken.ThrowIfCancellationRequested();
                                _trace.Log(isOptional ? LogLevel.Debug : LogLevel.Warn, 
                                    $"ssh command '{command}' timeout after {elapsed}");
                                // ExitStatus is recorded as 124, the same code the exit-status
                                // switch below treats as a remote timeout, so both timeout paths
                                // look alike in telemetry.
                                Telemetry.AddEvent("StorwizeSlowCommandWarning", command, 
                                    new System.Collections.Generic.Dictionary<string, string>
                                        {{ "Duration", elapsed.ToString() },  
                                            { "ExitStatus", "124" }, 
                                            { "Error", "Timeout" },
                                            { "TimeoutRequested", commandTimeoutSecs.ToString() }});
                                throw new StorwizeTimeoutException(command);
                            }

                            // Rethrows any failure from the execution task; such exceptions reach
                            // the general catch below and are retried.
                            await task;

                            TimeSpan usedTime = DateTime.UtcNow - startTime;
                            // Slow but successful commands are reported too. With the default
                            // 30-second timeout, a command that takes 25 seconds sends this event
                            // and still returns its output normally.
                            if (usedTime.TotalSeconds >= 20)
                            {
                                Telemetry.AddEvent("StorwizeSlowCommandWarning", command,
                                    new System.Collections.Generic.Dictionary<string, string>
                                        {{ "Duration", usedTime.ToString() },
                                            {"ExitStatus", cmd.ExitStatus.ToString() }, 
                                            { "Error", cmd.Error },
                                            { "TimeoutRequested", commandTimeoutSecs.ToString() }});
                            }
                            switch (cmd.ExitStatus)
                            {
                                case 0:
                                    // Only trailing line breaks are removed, so "abc\r\n" becomes
                                    // "abc", while leading whitespace and inner lines stay as they
                                    // are.
                                    string response = cmd.Result.TrimEnd('\n', '\r');
                                    if (string.IsNullOrEmpty(response))
                                    {
                                        if (isOptional)
                                        {
	                                        _trace.Debug(
		                                        $"ssh command '{command}' successful (elapsed: {(DateTime.UtcNow - startTime)}). Empty/Response Response.");
                                            return null;
                                        }

                                        // The InvalidOperationException handler below rethrows
                                        // this for non-optional commands, so an empty answer is
                                        // not retried.
                                        throw new InvalidOperationException("Non-Optional Command " + command + " did not return any response");
                                    }
                                    _trace.Debug($"ssh command '{command}' successful (elapsed: {(DateTime.UtcNow - startTime)}). Response:\n{response}");
                                    return response;
                                // A remote exit status of 124 is treated like the local timeout:
                                // it is logged and surfaces as StorwizeTimeoutException, which an
                                // optional command turns into null.
                                case 124: // Timeout 
                                    _trace.Log(isOptional ? LogLevel.Debug : LogLevel.Warn, 
                                        $"ssh command '{command}' timeout after {commandTimeoutSecs}secs");
                                    throw new StorwizeTimeoutException(command);
                                default:
                                    _trace.Log(isOptional ? LogLevel.Debug : LogLevel.Warn, 
                                        $"ssh command '{command}' failed: (ec:{cmd.ExitStatus}) {cmd.Error}");
                                    // The remote error text becomes the exception message;
                                    // optional commands swallow it and return null.
                                    throw new InvalidOperationException(cmd.Error);
                            }
                        }
                        finally
                        {
                            // Runs on every attempt that got as far as creating the command,
                            // whether it succeeded, failed or timed out.
                            progress.Complete("SSH command Executed");
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation leaves at once, with no retry and no closing of clients.
                    throw;
                }
                catch (StorwizeTimeoutException)
                {
                    // Timeouts are not retried: an optional command gives null and a required one
                    // fails straight away.
                    if (isOptional)
                    {
                        return null;
                    }

                    throw;
                }
                catch (InvalidOperationException)
                {
                    if (isOptional)
                    {
                        return null;
                    }

                    throw;
                }
                catch (StorwizeAuthenticationException)
                {
                    throw;
                }
                catch (StorwizeConnectionException ex)
                {
                    // Closing drops both cached clients, so the next attempt builds and connects a
                    // fresh SSH client instead of reusing a broken one.
                    Close();
                    _trace.Warn("Failed to Connect while executing command " + command + ". Retrying...", ex);
                    caughtEx = ex;
                }
                catch (Exception ex)
                {
                    // Other failures, for example from the command task itself, are retried on the
                    // same cached client without closing it.
                    caughtEx = ex;
                    _trace.Log(isOptional ? LogLevel.Debug : LogLevel.Warn, "Failed to Execute command " + command + ". Retrying...", ex);
                }
            }
            // Reached only after every attempt has recorded a failure, so caughtEx holds the last
            // one here.
            Close();
            if (isOptional)
            {
                _trace.Warn($"Failed to Execute OPTIONAL command {command} after retrying {maxTries} times.", caughtEx);
                return null;
            }
            _trace.Error($"Failed to Execute command {command} after retrying {maxTries} times.", caughtEx);
            // The last recorded failure is rethrown for required commands; the earlier ones only
            // appear in the warning log.
            if (caughtEx != null && !isOptional)
            {
                throw caughtEx;
            }
            return null;
        }

        public async Task<IManifestEntry> Download(string remoteFilePath, IAssetAdaptorInformation collector, IEntryDataType dataType, 
                                                   string targetFolder, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Enforce.NotNullOrWhitespace(remoteFilePath, nameof(remoteFilePath));
            cancellationToken.ThrowIfCancellationRequested();
            // The local entry takes its name from the remote path, so "/dumps/svc.snap" becomes
            // "svc.snap" under the given target folder.
            TempFile entry = new TempFile(collector, Path.GetFileName(remoteFilePath), dataType)
            {
                TargetFolder = targetFolder
            };

            // Attempts run from 0 to 5, giving up to six tries, each preceded after a failure by a
            // 250 ms pause.
            int            maxTries      = 5;
            Exception      coughtException = null;
            for (int attempt = 0; attempt <= maxTries; ++attempt)
            {
                // Reset on each attempt so that a later success leaves no stale exception to throw
                // after the loop.
                coughtException = null;
                try
                {
                    // Each attempt creates or truncates the local file, so bytes from an earlier
                    // partial copy are overwritten.
                    using (FileStream localTempFile = File.Create(entry.LocalFileName))
                    {
                        try
                        {
                            // The SCP copy is run on a worker task; the token is only checked when
                            // the client is fetched, not during the transfer.
                            await Task.Run(() =>
                                           {
                                               ScpClient scpClient = GetScpClient(cancellationToken);
                                               scpClient.Download(remoteFilePath, localTempFile);
                                           });
                            // A finished copy leaves the loop with coughtException still null, so
                            // the entry is returned.
                            break;
                        }
                        catch (ScpException sshEx)
                        {
                            // SCP protocol errors end the download with no retry, unlike other
                            // exceptions.
                            _trace.Warn($"Failed to download {remoteFilePath}", sshEx);
                            // We return null which also threated as if the file had been downloaded
                            return null;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    coughtException = ex;
                    // The pause honours the token; if it is cancelled, the delay throws out of
                    // this handler and ends the method.
                    await Task.Delay(250, cancellationToken);
                    _trace.Warn($"Failed to download {remoteFilePath}. Attempt {attempt}/{maxTries}...", ex);
                }
            }
            // Set only when the final attempt failed, since an earlier success breaks out of the
            // loop.
            if (coughtException != null)
            {
                throw coughtException;
            }
            return entry;
        }
        
        /// <summary>
        /// Each client is disconnected if connected, disposed and set to null under its own lock.
        /// The locks are taken one after the other, never nested, so Close cannot deadlock with
        /// GetSshClient or GetScpClient.
        /// </summary>
        private void Close()
        {
            lock (_sshClientLock)
            {
                if (_storwizeSshClient != null)
                {
                    if (_storwizeSshClient.IsConnected)
                    {
                        _storwizeSshClient.Disconnect();
                    }

                    _storwizeSshClient.Dispose();
                    _storwizeSshClient = null;
                }
            }

            lock (_scpClientLock)
            {
                if (_scpClient != null)
                {
                    if (_scpClient.IsConnected)
                    {
                        _scpClient.Disconnect();
                    }

                    _scpClient.Dispose();
                    _scpClient = null;
                }
            }
        }
    }
}
