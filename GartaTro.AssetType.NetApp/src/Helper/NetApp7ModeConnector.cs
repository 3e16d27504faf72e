/*
 * Runs a single shell command over SSH against a NetApp system, reusing the SSH client held in a
 * field and reconnecting it through SshClientHelper before each attempt. Each attempt races the
 * command against a timeout delay, then maps the exit status to a result, a null or an exception.
 * Connection failures and unexpected errors are retried, while timeouts, invalid results,
 * authentication failures and cancellation end the call at once. The output can be passed through
 * a transformer via ResponseValidator. It uses the base connector's ConnectionInfo, trace and
 * retry limit, and reports failed exit statuses with the command's error stream.
 */
using GartaTro.AssetType.NetApp.Contracts;
using GartaTro.AssetType.NetApp.Exceptions;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using Renci.SshNet;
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
        /// This class's own SSH client, separate from the base class's private one. It may start
        /// null and is then created and connected on first use by GetSshClient.
        /// </summary>
        private INetAppSshClient _netAppSshClient;

        public NetApp7ModeConnector(string instanceId, ITrace traceLog, AssetType.NetApp.Config.NetAppConfig config, INetAppSshClient netAppSshClient)
            : base(instanceId, traceLog, config)
        {
            _netAppSshClient = netAppSshClient;
        }

        /// <summary>
        /// Passes a null client, so the first RunCommand creates one.
        /// </summary>
        public NetApp7ModeConnector(string instanceId, ITrace traceLog, AssetType.NetApp.Config.NetAppConfig config) : this(instanceId, traceLog, config, null) { }

        public virtual async Task<string> RunCommand(string command,
            IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken,
            bool isOptional, uint commandTimeoutSecs = 30,
            Func<string, string> responseTransformer = null)
        {
            Enforce.NotNull(command, "command");
            // Two progress steps: NextStep is called now and Complete is called in the finally of
            // each attempt.
            StepProgressHandler progress = new StepProgressHandler(progressReport, 2, _trace);
            Exception cmdException = null;
            progress.NextStep("Executing " + command + "...");
            // A fresh helper per call, built from the base's ConnectionInfo and used both to
            // obtain the client and to close it.
            SshClientHelper netAppSshHelper = new SshClientHelper(_trace, _conInfo);
            // Runs _maxRetries + 1 attempts; with the base value 3 that is attempts 0 to 3, four
            // tries in all. Only the NetAppConnectionException handler and the generic Exception
            // handler let the loop continue.
            for (int attempt = 0; attempt <= _maxRetries; attempt++)
                try
                {
                    // The returned client must be kept, since GetSshClient creates a new instance
                    // when the field is null.
                    _netAppSshClient = netAppSshHelper.GetSshClient(_netAppSshClient);
                    try
                    {
                        using var cmd = _netAppSshClient.CreateCommand(command);
                        // Cancellation is checked once the command object exists but before the
                        // command starts.
                        cancellationToken.ThrowIfCancellationRequested();
                        DateTime startTime = DateTime.UtcNow;
                        var cmdTask = cmd.ExecuteAsync();
                        // Whichever task finishes first wins: with the default of 30, a command
                        // still running after 30 seconds loses to the delay. A cancelled token
                        // also ends the delay early, so this branch handles cancellation as well.
                        if ((await Task.WhenAny(cmdTask, Task.Delay(TimeSpan.FromSeconds(commandTimeoutSecs), cancellationToken))) != cmdTask)
                        {
                            var elapsed = (DateTime.UtcNow - startTime);
                            cmd.CancelAsync();
                            // On cancellation this throws OperationCanceledException, which is
                            // rethrown unchanged below, so no timeout is logged.
                            cancellationToken.ThrowIfCancellationRequested();
                            _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error, $"ssh command '{command}' timeout after {elapsed}");
                            // Caught by the NetAppTimeoutException handler below, which returns
                            // null for optional commands and rethrows otherwise, so a timeout is
                            // never retried.
                            throw new NetAppTimeoutException(command);
                        }

                        // Awaiting the finished task surfaces any exception the command raised.
                        var _ = await cmdTask;
                        switch (cmd.ExitStatus)
                        {
                            case 0:
                                var response = cmd.Result;
                                // Exit status 0 with empty or whitespace-only output counts as no
                                // result. That gives null for optional commands and an
                                // InvalidOperationException for required ones, which the handler
                                // below does not retry.
                                if (string.IsNullOrWhiteSpace(response))
                                {
                                    if (isOptional)
                                    {
                                        _trace.Debug($"ssh command '{command}' successful (elapsed: {(DateTime.UtcNow - startTime)}). Empty/Response Response.");
                                        return null;
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException("Non-Optional Command " + command + " did not return any response");
                                    }
                                }

                                _trace.Debug($"ssh command '{command}' successful (elapsed: {DateTime.UtcNow - startTime}). Response:\n{response}");
                                if (responseTransformer != null)
                                {
                                    // Passes is7Mode as true. The validator may return null for
                                    // optional commands or throw when the transformed text is
                                    // blank.
                                    return ResponseValidator.Validate(command, response, _trace, true, isOptional, responseTransformer);
                                }
                                return response;
                            // Exit status 124 is treated as a timeout reported by the remote side
                            // rather than by the local delay.
                            case 124:
                                _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error, $"ssh command '{command}' timeout after {commandTimeoutSecs}secs");
                                if (!isOptional)
                                {
                                    throw new NetAppTimeoutException(command);
                                }

                                return null;

                            default:
                                // Other non-zero statuses are logged with the command's error
                                // stream, and that text becomes the exception message for required
                                // commands.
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
                        // Runs on every attempt, including attempts that fail and are retried.
                        progress.Complete("SSH command Executed");
                    }
                }
                catch (OperationCanceledException) { throw; }
                catch (NetAppTimeoutException) { if (isOptional) return null; else throw; }
                catch (InvalidOperationException) { if (isOptional) return null; else throw; }
                catch (NetAppAuthenticationException) { throw; }
                catch (NetAppConnectionException ce)
                {
                    // Closes the failed client before the next attempt. The next GetSshClient call
                    // reconnects it if it reports that it is not connected.
                    netAppSshHelper.CloseSsh(_netAppSshClient);
                    _trace.Warn("Failed to Connect while executing command " + command + ". Retrying...", ce); cmdException = ce;
                }
                catch (Exception ce)
                {
                    _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error, "Failed to Execute command " + command + ". Retrying...", ce);
                    cmdException = ce;
                }

            // Reached only after every attempt ended in a retryable error, so cmdException holds
            // the last of them.
            netAppSshHelper.CloseSsh(_netAppSshClient);
            if (isOptional)
            {
                _trace.Warn($"Failed to Execute OPTIONAL command {command} after retrying {_maxRetries} times.", cmdException);
                return null;
            }
            else
            {
                _trace.Error($"Failed to Execute command {command} after retrying {_maxRetries} times.", cmdException);
                // Required commands rethrow that last recorded error.
                if (cmdException != null && !isOptional) throw cmdException;
                return null;
            }
        }
    }
}
