/*
 * Runs remote commands over SSH through one shared client, appending a CSV-table flag to each
 * command. The client is created and connected on demand under a lock, and it is torn down by
 * Close on connection failures, after the retry loop, on Dispose, or from the finalizer. The
 * constructor only builds password-based connection settings, and nothing touches the network
 * until RunCommand calls GetSshClient. RunCommand races each command against a timeout and maps
 * exit codes and empty output to null or exceptions, depending on whether the command is optional.
 * It retries connection errors and unexpected errors, and it reports timeouts and slow commands as
 * telemetry events.
 */
using GartaTro.AssetType.ThreePar.Config;
using GartaTro.AssetType.ThreePar.Contracts;
using GartaTro.AssetType.ThreePar.Exceptions;
using GartaTro.AssetType.ThreePar.Resources;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Telemetry;
using Renci.SshNet;
using Renci.SshNet.Async;
using Renci.SshNet.Common;
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.ThreePar.Helper
{
    /// <summary>
    /// Helper to run commands on remote SSH system.
    /// </summary>
    public class ThreeParConnector : IThreeParConnector, IDisposable
    {
        private readonly ITrace _trace;
        private readonly ConnectionInfo _conInfo;
        /// <summary>
        /// Guards every read and replacement of _threeParSshClient, so GetSshClient and Close do
        /// not interleave their creation, connection and disposal of the client.
        /// </summary>
        private readonly object _sshClientLock = new object();
        /// <summary>
        /// Starts as the injected client or null. Once Close disposes and clears it, GetSshClient
        /// builds a new ThreeParSshClient from _conInfo, so an injected client is used only until
        /// the first Close.
        /// </summary>
        private IThreeParSshClient _threeParSshClient;
        private ITelemetryCollector Telemetry { get; }

        /// <summary>
        /// Create new instance of SSH Runner.
        /// </summary>
        /// <param name="traceLog">Trace object to use for logging.</param>
        /// <param name="config">Configuration with account</param>
        /// <param name="telemetry">Telemetry object to use for logging.</param>
        public ThreeParConnector(ITrace traceLog, ThreeParConfig config, IThreeParSshClient threeParClient, ITelemetryCollector telemetry)
        {
            Enforce.NotNull(traceLog, nameof(traceLog));
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.Host, nameof(config.Host));
            Enforce.NotNullOrWhitespace(config.User, nameof(config.User));
            // Password is only checked for null, so an empty password passes through to the
            // authentication method.
            Enforce.NotNull(config.Password, nameof(config.Password));

            _trace = traceLog;

            // A zero port is treated as unset and replaced with the standard SSH port, and the
            // change is written back into the caller's config object.
            if (config.Port == 0)
            {
                config.Port = 22;
            }

            _conInfo = new ConnectionInfo(
                config.Host,
                (int)config.Port,
                config.User,
                new PasswordAuthenticationMethod(config.User, config.Password));
            // This timeout applies to establishing the connection and is separate from the
            // per-command timeout in RunCommand.
            _conInfo.Timeout = config.Timeout;

            _threeParSshClient = threeParClient;
            // Falls back to a collector that discards events, so RunCommand can add telemetry
            // without null checks.
            Telemetry = telemetry ?? new VoidTelemetryCollector();
        }

        /// <summary>
        /// Create new instance of SSH Runner.
        /// </summary>
        /// <param name="traceLog">Trace object to use for logging.</param>
        /// <param name="config">Configuration with account</param>
        /// <param name="telemetry">Telemetry object to use for logging.</param>
        public ThreeParConnector(ITrace traceLog, ThreeParConfig config, ITelemetryCollector telemetry)
            : this(traceLog, config, null, telemetry)
        {
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~ThreeParConnector()
        {
            // Releases the SSH connection when Dispose was never called.
            Close();
        }

        /// <summary>
        /// Closes the SSH connection.
        /// </summary>
        public void Dispose()
        {
            Close();
            // Close has already run, so the finalizer would have nothing left to do.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the shared client, creating and connecting it on first use or after Close. It
        /// converts failures into ThreePar exceptions, so RunCommand can tell authentication
        /// errors, which are not retried, from connection errors, which are retried after closing.
        /// </summary>
        private IThreeParSshClient GetSshClient()
        {
            try
            {
                lock (_sshClientLock)
                {
                    if (_threeParSshClient == null)
                    {
                        _threeParSshClient = new ThreeParSshClient(_conInfo);
                    }

                    // Reconnects an existing client that has lost its connection, reusing the same
                    // instance.
                    if (_threeParSshClient.IsConnected == false)
                    {
                        _threeParSshClient.Connect();
                    }

                    return _threeParSshClient;
                }
            }
            catch (SshAuthenticationException ex)
            {
                _trace.Warn("Failed to Authenticate", ex);
                throw new ThreeParAuthenticationException(Language.Authentication_Failed, ex);
            }
            catch (SocketException ex)
            {
                _trace.Error("Network Connectivity Problem", ex);
                // Only a socket timeout gets the TimeOut error kind; every other socket error
                // becomes a plain connection failure.
                if (ex.SocketErrorCode == SocketError.TimedOut)
                {
                    throw new ThreeParConnectionException(ThreeParConnectionError.TimeOut, Language.Connect_TimedOut, ex);
                }

                throw new ThreeParConnectionException(Language.Unable_To_Connect, ex);
            }
            catch (Exception ex)
            {
                // Any other failure, including one from constructing the client, is reported as a
                // connection failure and is therefore retried by RunCommand.
                _trace.Error("Unexpected Error trying to Connect to SSH host", ex);
                throw new ThreeParConnectionException(Language.Connect_Exception, ex);
            }
        }

        /// <summary>
        /// Returns the command output with trailing line breaks trimmed, or null when an optional
        /// command produces nothing, times out or fails. With maxTries at 2 the loop makes up to
        /// three attempts. Only connection errors and unexpected exceptions lead to another
        /// attempt; cancellation, authentication failures, timeouts, empty required output and
        /// non-zero exit codes end the call at once.
        /// </summary>
        public async Task<string> RunCommand(string command, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool isOptional, uint commandTimeoutSecs = 90)
        {
            cancellationToken.ThrowIfCancellationRequested();
            Enforce.NotNullOrWhitespace(command, nameof(command));

            // Both steps are announced before the loop, so progress reaches the execution step
            // before any connection has been attempted.
            var progress = new StepProgressHandler(progressReport: progressReport, steps: 2, trace: _trace);
            progress.NextStep("Connecting to SSH host...");

            int maxTries = 2;
            Exception lastError = null;

            progress.NextStep("Executing " + command + "...");

            // attempt takes the values 0, 1 and 2, which gives one try plus two retries.
            for (int attempt = 0; attempt <= maxTries; attempt++)
            {
                try
                {
                    // The -csvtable suffix is appended here, so callers pass the command without
                    // it.
                    using (var cmd = GetSshClient().CreateCommand(command + " -csvtable"))
                    {
                        try
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            DateTime startTime = DateTime.UtcNow;
                            var commandTask = cmd.ExecuteAsync();

                            // Get timeout task
                            var wrapedTask = Task.WhenAny(commandTask, Task.Delay(TimeSpan.FromSeconds(commandTimeoutSecs), cancellationToken));

                            // whichever completes first is result
                            if (await wrapedTask != commandTask)
                            {
                                // Reached when the delay finishes first. It is also reached when
                                // the token is cancelled, because a cancelled Task.Delay still
                                // completes WhenAny without throwing.
                                var duration = DateTime.UtcNow - startTime;
                                // Asks the running command to stop; the outcome of commandTask is
                                // not observed afterwards.
                                cmd.CancelAsync();

                                // This is to help detect if the command was cancelled due to onwards api request to disconnect.
                                cancellationToken.ThrowIfCancellationRequested();

                                // Optional commands log failures as warnings and required ones as
                                // errors; the same pattern is used for the failures below.
                                _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error, $"ssh command '{command}' timeout after {duration}");
                                // Records the local timeout under the slow-command event with exit
                                // status 124, the code the switch below also treats as a timeout.
                                Telemetry.AddEvent("ThreeParSlowCommandWarning", command, new System.Collections.Generic.Dictionary<string, string>()
                                {
                                    { "Duration", duration.ToString() },
                                    { "ExitStatus", "124" },
                                    { "Error", "Timeout" },
                                    { "TimeoutRequested", commandTimeoutSecs.ToString() },
                                });

                                // Throw expected error to inform about the timeout
                                throw new ThreeParTimeoutException(command);
                            }

                            // Command complete. Await task.
                            await commandTask;

                            // For example, with the default 90-second timeout, a command that
                            // finishes after 35 seconds succeeds but still sends a slow-command
                            // event, while one that finishes after 19 seconds sends none.
                            var cmdDuration = DateTime.UtcNow - startTime;
                            if (cmdDuration.TotalSeconds >= 20)
                            {
                                Telemetry.AddEvent("ThreeParSlowCommandWarning", command, new System.Collections.Generic.Dictionary<string, string>()
                                {
                                    { "Duration", cmdDuration.ToString() },
                                    { "ExitStatus", cmd.ExitStatus.ToString() },
                                    { "Error", cmd.Error },
                                    { "TimeoutRequested", commandTimeoutSecs.ToString() },
                                });
                            }

                            // Handle exit code.
                            switch (cmd.ExitStatus)
                            {
                                case 0:
                                    // Success
                                    var commandResponse = cmd.Result.TrimEnd('\n', '\r');
                                    // Trailing line breaks are trimmed first, so output of "\r\n"
                                    // alone becomes "" and counts as empty.
                                    if (string.IsNullOrEmpty(commandResponse))
                                    {
                                        // Empty/Null result
                                        if (!isOptional)
                                        {
                                            // The InvalidOperationException catch below rethrows
                                            // this rather than retrying, so an empty required
                                            // result fails at once.
                                            throw new InvalidOperationException("Non-Optional Command " + command + " did not return any response");
                                        }

                                        _trace.Debug($"ssh command '{command}' successful (elapsed: {DateTime.UtcNow - startTime}). Empty/Response Response.");
                                        return null;
                                    }
                                    else
                                    {
                                        // Non-Empty/Null result
                                        _trace.Debug($"ssh command '{command}' successful (elapsed: {DateTime.UtcNow - startTime}). Response:\n{commandResponse}");
                                        return commandResponse;
                                    }

                                // An exit status of 124 is handled the same way as the local
                                // timeout.
                                case 124:
                                    // Timeout
                                    _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error, $"ssh command '{command}' timeout after {commandTimeoutSecs}secs");
                                    throw new ThreeParTimeoutException(command);

                                default:
                                    // Other Errors
                                    _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error, $"ssh command '{command}' failed: (ec:{cmd.ExitStatus}) {cmd.Error}");
                                    // The remote error text becomes the message; for optional
                                    // commands the catch below turns this into a null return.
                                    throw new InvalidOperationException(cmd.Error);
                            }
                        }
                        finally
                        {
                            // Runs for each attempt that got as far as creating the command, so a
                            // retried command reports completion more than once.
                            progress.Complete("SSH command Executed");
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation, including the check after a timeout, propagates without retry
                    // or cleanup.
                    throw;
                }
                catch (ThreeParTimeoutException)
                {
                    // Optional commands turn timeouts into null, while required ones fail without
                    // retry.
                    if (isOptional)
                    {
                        return null;
                    }

                    throw;
                }
                catch (InvalidOperationException)
                {
                    // Covers the empty-result and non-zero-exit cases thrown above, plus any other
                    // InvalidOperationException from the client; none of these are retried.
                    if (isOptional)
                    {
                        return null;
                    }

                    throw;
                }
                catch (ThreeParAuthenticationException)
                {
                    // The same credentials would fail again, so authentication errors end the call
                    // immediately.
                    throw;
                }
                catch (ThreeParConnectionException ex)
                {
                    // close
                    Close();
                    // Close has already run, so the next attempt's GetSshClient builds and
                    // connects a new client instead of reusing the failed one.
                    _trace.Warn($"Failed to Connect while executing command {command}. Retrying...", ex);
                    lastError = ex;
                }
                catch (Exception ex)
                {
                    _trace.Log(
                        isOptional ? LogLevel.Warn : LogLevel.Error,
                        $"Failed to Execute command {command}. Retrying...",
                        ex);
                    // Unlike connection errors, the client is not closed here, so the next attempt
                    // reuses it and reconnects only if it reports being disconnected.
                    lastError = ex;
                }
            }

            // Reached only after all three attempts ended in retryable errors; the client is
            // dropped so a later call starts with a new connection.
            Close();
            if (isOptional)
            {
                _trace.Warn($"Failed to Execute OPTIONAL command {command} after retrying {maxTries} times.", lastError);
                return null;
            }

            _trace.Error($"Failed to Execute command {command} after retrying {maxTries} times.", lastError);
            if (lastError != null && !isOptional)
            {
                // lastError holds the exception from the last failed attempt.
                throw lastError;
            }

            return null;
        }

        /// <summary>
        /// Disconnects and disposes the shared client and clears the field, so the next
        /// GetSshClient call builds a new one. With no client present it does nothing, so Dispose,
        /// the finalizer and the retry path can all call it repeatedly.
        /// </summary>
        private void Close()
        {
            lock (_sshClientLock)
            {
                if (_threeParSshClient != null)
                {
                    if (_threeParSshClient.IsConnected)
                    {
                        // Close the client connection
                        _threeParSshClient.Disconnect();
                    }

                    // Dispose client so we can close the connection(s) to the SSH port
                    _threeParSshClient.Dispose();

                    // Reset the client
                    _threeParSshClient = null;
                }
            }
        }
    }
}
