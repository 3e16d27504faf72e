/*
 * Collects a Pure array through an IPureConnector. ProviderType picks the login and the command
 * set: Legacy logs in with user name and password and reads REST 1.x resources; V2 logs in with a
 * signed token and reads REST 2.x resources. Each command's answer goes to the callback as
 * (name, JSON text).
 */
using GartaTro.AssetType.Pure.Config;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Pure.Helper
{
    public class PureProvider : IPureProvider
    {
        private static readonly PureCommand[] LegacyConfigCommands =
        {
            new PureCommand("array", "array"),
            new PureCommand("array_space", "array?space=true"),
            new PureCommand("controllers", "array?controllers=true"),
            new PureCommand("volumes", "volume?space=true"),
            new PureCommand("hosts", "host"),
            new PureCommand("host_groups", "hgroup"),
            new PureCommand("ports", "port"),
            new PureCommand("drives", "drive"),
        };

        private static readonly PureCommand[] LegacyPerformanceCommands =
        {
            new PureCommand("array_performance", "array?action=monitor&historical={0}"),
            new PureCommand("volumes_performance", "volume?action=monitor&historical={0}"),
        };

        private static readonly PureCommand[] V2ConfigCommands =
        {
            new PureCommand("arrays", "arrays"),
            new PureCommand("arrays_space", "arrays/space"),
            new PureCommand("controllers", "controllers"),
            new PureCommand("volumes", "volumes"),
            new PureCommand("hosts", "hosts"),
            new PureCommand("host_groups", "host-groups"),
            new PureCommand("ports", "ports"),
            new PureCommand("drives", "drives"),
        };

        private static readonly PureCommand[] V2PerformanceCommands =
        {
            new PureCommand("arrays_performance", "arrays/performance?start_time={1}&end_time={2}&resolution=300000"),
            new PureCommand("volumes_performance", "volumes/performance?start_time={1}&end_time={2}&resolution=300000"),
        };

        private readonly PureConfig _config;
        private readonly IPureConnector _connector;

        public PureProvider(ITrace trace, PureConfig config, IPureConnector connector)
        {
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNull(connector, nameof(connector));
            Trace = trace;
            _config = config;
            _connector = connector;
        }

        private bool IsLegacy => _config.ProviderType == ProviderType.Legacy;

        public PureCommand[] DefaultConfigCommands => IsLegacy ? LegacyConfigCommands : V2ConfigCommands;

        public PureCommand[] DefaultPerformanceCommands => IsLegacy ? LegacyPerformanceCommands : V2PerformanceCommands;

        public ITrace Trace { get; }

        public Task Authenticate(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            switch (_config.ProviderType)
            {
                case ProviderType.Legacy:
                    return _connector.BasicAuthenticate(_config.Username, _config.Password, progressReport, cancellationToken);
                case ProviderType.V2:
                    return _connector.JwtAuthenticate(_config.Username, _config.ClientId, _config.KeyId, progressReport, cancellationToken);
                default:
                    // Pure1's login is not in this tree.
                    throw new NotSupportedException($"Pure provider {_config.ProviderType} is not supported.");
            }
        }

        public async Task<PureInformation> GatherAssetInfo(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var answer = JToken.Parse(await _connector.GetPaginatedResponseAsync(IsLegacy ? "array" : "arrays", progress, cancellationToken, false));
            // REST 1.x: one object with array_name; REST 2.x: a list of arrays with name.
            var array = answer is JArray list ? list.First() : answer;
            return new PureInformation
            {
                Host = _config.Host,
                Name = (string)(array["array_name"] ?? array["name"]),
                Id = (string)array["id"],
                Version = (string)array["version"]
            };
        }

        public async Task GatherConfig(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, Func<string, string, Task> callback, PureCommand[] commands = null)
        {
            commands ??= DefaultConfigCommands;
            var progress = new StepProgressHandler(progressReport, commands.Length, Trace);
            foreach (var command in commands)
            {
                var json = await _connector.GetPaginatedResponseAsync(command.Command, progress.NextStepProgress(command.Name), cancellationToken, false);
                await callback(command.Name, json);
            }
            progress.Complete();
        }

        public async Task GatherPerformance(PurePerformanceOptions options, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, Func<string, string, Task> callback, PureCommand[] commands = null)
        {
            Enforce.NotNull(options, nameof(options));
            commands ??= DefaultPerformanceCommands;

            // REST 1.x takes the duration itself; REST 2.x takes a time window in milliseconds.
            var end = DateTimeOffset.UtcNow;
            var start = IsLegacy ? end : end - ParseDuration(options.PerformanceDuration);

            var progress = new StepProgressHandler(progressReport, commands.Length, Trace);
            foreach (var command in commands)
            {
                var uri = string.Format(command.Command, options.PerformanceDuration, start.ToUnixTimeMilliseconds(), end.ToUnixTimeMilliseconds());
                var json = await _connector.GetPaginatedResponseAsync(uri, progress.NextStepProgress(command.Name), cancellationToken, false);
                await callback(command.Name, json);
            }
            progress.Complete();
        }

        /// <summary>
        /// "1h", "3h", "24h", "7d": a number of hours or days.
        /// </summary>
        private static TimeSpan ParseDuration(string duration)
        {
            Enforce.NotNullOrWhitespace(duration, nameof(duration));
            var count = int.Parse(duration.Substring(0, duration.Length - 1));
            return duration.EndsWith("d") ? TimeSpan.FromDays(count) : TimeSpan.FromHours(count);
        }
    }
}
