/*
 * Runs one SSH command on a NetApp 7-Mode system with a per-attempt timeout and retries, keeping
 * one SSH client in a field across calls. Each call builds an SshClientHelper from the inherited
 * connection info, gets a connected client, executes the command and maps its exit status to a
 * response, null or an exception. Connection failures close the client and retry, while
 * cancellation, authentication failures, timeouts and command errors stop at once. With isOptional
 * set, most failures are logged as warnings and give null instead of throwing.
 */
using GartaTro.AssetType.NetApp.Contracts;
using GartaTro.AssetType.NetApp.Exceptions;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using Renci.SshNet.Async;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.NetApp.Helper
{
    [ExcludeFromCodeCoverage]
    public class NetApp7ModeConnector : NetAppCModeConnector
    {
        /// <summary>
        /// Keeps the open client between calls; it is replaced after each GetSshClient and set to
        /// null whenever the connection is closed, so the next attempt connects afresh.
        /// </summary>
        private INetAppSshClient _netAppSshClient;
        public NetApp7ModeConnector(string instanceId, ITrace traceLog, Config.NetAppConfig config, INetAppSshClient netAppSshClient) : base(instanceId, traceLog, config)
        {
            _netAppSshClient = netAppSshClient;
        }

        /// <summary>
        /// Starts with no client, so the first RunCommand creates and connects one.
        /// </summary>
        public NetApp7ModeConnector(string instanceId, ITrace traceLog, Config.NetAppConfig config) : this(instanceId, traceLog, config, null)
        {
        }

        /// <summary>
        /// Returns the output, passed through responseTransformer and ResponseValidator when a
        /// transformer is given, or null when an optional command fails or returns nothing;
        /// commandTimeoutSecs bounds each attempt on its own.
        /// </summary>
        public async virtual Task<string> RunCommand(string command, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool isOptional, uint commandTimeoutSecs = 30, Func<string, string> responseTransformer = null)
        {
            Enforce.NotNull(command, nameof(command));

            var progress = new StepProgressHandler(progressReport, 2, _trace);
            Exception lastException = null;
            progress.NextStep($"Executing {command}...");
            var netAppSshHelper = new SshClientHelper(_trace, _conInfo);

            // Attempts run from 0 through _maxRetries inclusive, so a value of 3 allows four
            // tries; only connection errors and unexpected exceptions reach the next attempt.
            for (int attempt = 0; attempt <= _maxRetries; ++attempt)
            {
                try
                {
                    using (var cmd = (_netAppSshClient = netAppSshHelper.GetSshClient(_netAppSshClient)).CreateCommand(command))
                    {
                        try
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            var startTime = DateTime.UtcNow;
                            var execTask = cmd.ExecuteAsync();
                            // Wait for either the command to finish or the timeout to elapse
                            var finishedTask = await Task.WhenAny(execTask, Task.Delay(TimeSpan.FromSeconds(commandTimeoutSecs), cancellationToken));
                            // The delay also ends first when the token is cancelled, so this
                            // branch covers cancellation too; the token check below then raises
                            // OperationCanceledException instead of a timeout.
                            if (finishedTask != execTask)
                            {
                                // Timeout elapsed
                                var executionTimeMs = DateTime.UtcNow - startTime;
                                cmd.CancelAsync();
                                cancellationToken.ThrowIfCancellationRequested(); // We have to first check is the reason of not yet Finishes is the Cancellation request.
                                _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error, $"ssh command '{command}' timeout after {executionTimeMs}");

                                throw new NetAppTimeoutException(command);
                            }
                            await execTask;
                            // Exit status 0 is success, 124 is handled as a timeout reported by
                            // the remote side, and any other value as a failure carrying the
                            // command's error text.
                            switch (cmd.ExitStatus)
                            {
                                case 0: // SUCCESS
                                    var response = cmd.Result;

                                    // Whitespace-only output counts as empty; for a required
                                    // command the InvalidOperationException is rethrown by the
                                    // catch below without retrying.
                                    if (string.IsNullOrWhiteSpace(response))
                                    {
                                        if (!isOptional)
                                        {
                                            throw new InvalidOperationException($"Non-Optional Command {command} did not return any response");
                                        }
                                        else
                                        {
                                            _trace.Debug($"ssh command '{command}' successful (elapsed: {DateTime.UtcNow - startTime}). Empty/Response Response.");
                                            return null;
                                        }
                                    }
                                    else
                                    {
                                        _trace.Debug($"ssh command '{command}' successful (elapsed: {DateTime.UtcNow - startTime}). Response:\n{response}");
                                        if (responseTransformer == null)
                                        {
                                            return response;
                                        }
                                        // Passing true labels the validator's log as 7-Mode; a
                                        // blank transformed result throws for required commands or
                                        // gives null for optional ones.
                                        return ResponseValidator.Validate(command, response, _trace, true, isOptional, responseTransformer);
                                    }
                                case 124: // Command timeout
                                    _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error, $"ssh command '{command}' timeout after {commandTimeoutSecs}secs");
                                    if (!isOptional)
                                    {
                                        throw new NetAppTimeoutException(command);
                                    }
                                    return null;
                                default: // ERROR
                                    _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error, $"ssh command '{command}' failed: (ec:{cmd.ExitStatus}) {cmd.Error}");
                                    if (!isOptional)
                                    {
                                        throw new InvalidOperationException(cmd.Error);
                                    }
                                    return null;
                            }
                        }
                        finally
                        {
                            // Runs on every attempt that got a command object, whether it returned
                            // or threw.
                            progress.Complete("SSH command Executed");
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (NetAppTimeoutException)
                {
                    // Timeouts are not retried: optional commands give null, required ones
                    // rethrow.
                    if (isOptional)
                    {
                        return null;
                    }
                    throw;
                }
                catch (InvalidOperationException)
                {
                    // Empty responses and non-zero exit statuses land here and are never retried.
                    if (isOptional)
                    {
                        return null;
                    }
                    throw;
                }
                catch (NetAppAuthenticationException)
                {
                    // Authentication failures from GetSshClient are rethrown at once without
                    // retrying.
                    throw;
                }
                catch (NetAppConnectionException ex)
                {
                    // close current connection and Reconnect
                    netAppSshHelper.CloseSsh(_netAppSshClient);
                    // Clearing the field makes GetSshClient build a new client on the next attempt
                    // instead of reusing the disposed one.
                    _netAppSshClient = null;
                    _trace.Warn($"Failed to Connect while executing command {command}. Retrying...", ex);
                    lastException = ex;
                }
                catch (Exception ex)
                {
                    // Any other error is logged and retried with the same client, which is not
                    // closed here.
                    _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error, $"Failed to Execute command {command}. Retrying...", ex);
                    lastException = ex;
                }
            }
            // close current connection
            netAppSshHelper.CloseSsh(_netAppSshClient);
            // Reached only when every attempt failed with a connection or unexpected error; the
            // client is closed so the next call reconnects.
            _netAppSshClient = null;

            if (isOptional)
            {
                _trace.Warn($"Failed to Execute OPTIONAL command {command} after retrying {_maxRetries} times.", lastException);
                return null;
            }
            _trace.Error($"Failed to Execute command {command} after retrying {_maxRetries} times.", lastException);
            // With _maxRetries of 3, four connection failures end here with the fourth
            // NetAppConnectionException rethrown.
            if (lastException != null && !isOptional)
                throw lastException;
            return null;
        }
    }
}
