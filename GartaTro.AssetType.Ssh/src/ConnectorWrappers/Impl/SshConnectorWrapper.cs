/*
 * Wraps an SSH connector so that each command run reports progress, writes trace output and
 * records telemetry for slow commands. A command's option flags decide how it is displayed, at
 * what level failures are logged, and whether an empty response is an error. Trace output carries
 * a "user@host" context built once in the constructor. The connector's own result is passed
 * through, and any empty response becomes null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.Configuration;
using SshConfig = GartaTro.AssetType.Ssh.Configuration.SshConfig;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Telemetry;
using GartaTro.AssetType.Ssh.Resources;
using GartaTro.Ssh.Client;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Ssh.ConnectorWrappers.Impl
{
    [ExcludeFromCodeCoverage]
    public class SshConnectorWrapper : ISshConnectorWrapper
    {
        private ITrace Trace { get; }
        private ITelemetryCollector Telemetry { get; }
        private readonly ISshConnector _connector;

        /// <summary>
        /// Host and user name must be non-blank because they form the trace context. A null
        /// telemetry collector is replaced by one that discards events.
        /// </summary>
        public SshConnectorWrapper(SshConfig config, ISshConnector connector, ITrace log, ITelemetryCollector telemetry)
        {
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNull(connector, nameof(connector));
            Enforce.NotNullOrWhitespace(config.Host, nameof(config.Host));
            Enforce.NotNullOrWhitespace(config.SshUsername, nameof(config.SshUsername));
            Trace = new ContextLogger(log, config.SshUsername + "@" + config.Host);
            Telemetry = telemetry ?? new VoidTelemetryCollector();

            _connector = connector;
        }

        public async Task<string> ExecuteCommand(ISshCommand command, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool retryOnFailure = true)
        {
            cancellationToken.ThrowIfCancellationRequested();
            Enforce.NotNull(command, nameof(command));
            // A progress handler exists only when a reporter is passed in, so every later use is
            // null-conditional.
            var progress = progressReport != null ? new StepProgressHandler(progressReport, 2, Trace) : null;

            // With UseCommandTimeout, the display text is the elevation method and timeout followed
            // by the command text. This text is used in progress, trace and telemetry.
            string displayCommand = command.Options.HasFlag(SshCommandOptions.UseCommandTimeout) ? $"{command.ElevationMethod} {command.TimeoutSeconds} {command.Command}" : command.Command;
            progress?.NextStep(string.Format(Language.Executing_Command_Step, displayCommand));

            bool isOptional = command.Options.HasFlag(SshCommandOptions.Optional);
            bool expectQuietFailure = command.Options.HasFlag(SshCommandOptions.Quiet);
            LogLevel defaultLogLevelOnFailure = isOptional ? LogLevel.Warning : LogLevel.Error;
            // QuietFailure takes priority. Without it, Optional commands log at Warning and others
            // at Error.
            LogLevel quietLogLevelOverride = expectQuietFailure ? LogLevel.Debug : defaultLogLevelOnFailure;

            Trace.Debug("Executing " + (isOptional ? "optional " : "") + "'" + displayCommand + "'...");

            DateTime startTime = DateTime.UtcNow;
            string returnValue;
            try
            {
                returnValue = await _connector.ExecuteCommand(command, cancellationToken, retryOnFailure).ConfigureAwait(false);
            }
            finally
            {
                // Progress completes even when the connector throws or is cancelled. The exception
                // still propagates, and no telemetry is recorded for that run.
                progress?.Complete();
            }

            TimeSpan elapsed = DateTime.UtcNow - startTime;
            // Elapsed time includes retries done by the connector. For example, a 25-second run
            // records an event with Duration "00:00:25" plus the requested timeout.
            if (elapsed.TotalSeconds >= 20)
            {
                Telemetry.AddEvent("SshSlowCommandWarning", displayCommand, new Dictionary<string, string> { { "Duration", elapsed.ToString() }, { "TimeoutRequested", command.TimeoutSeconds.ToString() } });
            }

            // An Optional command never throws here. Because isOptional is false on this branch,
            // the failure is logged at Error, or at Debug when QuietFailure is set.
            if (string.IsNullOrEmpty(returnValue) && command.Options.HasFlag(SshCommandOptions.NoEmptyResult) && !isOptional)
            {
                Trace.Log(quietLogLevelOverride, "ssh command '" + displayCommand + "' failed: empty response");
                throw new InvalidOperationException("Non-Optional Command " + displayCommand + " did not return any response");
            }

            // Null and empty responses both come back as null.
            if (string.IsNullOrEmpty(returnValue))
            {
                Trace.Debug("ssh command '" + displayCommand + "' successful. Empty response.");
                return null;
            }

            Trace.Debug($"ssh command '{displayCommand}' successful (elapsed: {elapsed}). Response:\n{returnValue}");
            return returnValue;
        }
    }
}
