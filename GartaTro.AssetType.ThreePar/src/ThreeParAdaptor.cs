/*
 * Collects configuration text, and optionally performance text, from a 3PAR array by running its
 * CLI commands through an IThreeParConnector and saving each command's output as a TempFile
 * manifest entry. The constructors validate the ThreeParConfig, default the ssh port and choose
 * the connector, so construction must finish before anything runs. InitializationCallback runs two
 * version commands and returns them, with Host and User, as a JObject. The configuration
 * GatherAsync runs fourteen commands in a fixed order. The options overload runs that gather as
 * one step and then adds four srstat time-series commands when a duration in days is given.
 */
using GartaTro.AssetType.ThreePar.Helper;
using GartaTro.AssetType.ThreePar.Config;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.ThreePar
{
    /// <summary>
    /// The 3Par ThreeParAdaptor Class (Three PAR) v1.0
    /// </summary>
    [AdaptorConfig(
        adaptorKey: "THREEPAR",
        name: "ThreePar",
        description: "3Par Asset collector",
        flags: Collector.Next.Interfaces.AdaptorFlag.None,
        configTargetFolder: null,
        manifest: @"{'ConfigClass':'GartaTro.AssetType.ThreePar.Config.ThreeParConfig, GartaTro.AssetType.ThreePar, Version=1.0.0.0', 
                       'GatherTypes':[
                        {'GatherType':'config', 'OptionsClass':null},
                        {'GatherType':'configAndPerformance', 'OptionsClass':'GartaTro.AssetType.ThreePar.Config.ThreeParPerformanceOptions, GartaTro.AssetType.ThreePar, Version=1.0.0.0'}
                       ]
                      }"
    )]
    public class ThreeParAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Validated and given its default port in the constructor. The same object is handed to
        /// the connector and is read again for Host and User during initialization.
        /// </summary>
        private readonly ThreeParConfig _config;
        /// <summary>
        /// Every CLI command goes through this connector. The three-argument constructor stores the
        /// caller's connector here. The two-argument constructor passes null and then replaces it
        /// in its own body, which runs after the chained constructor.
        /// </summary>
        private readonly IThreeParConnector _connection;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ThreeParAdaptor" /> class.
        /// </summary>
        public ThreeParAdaptor(IAssetType assetType, ThreeParConfig config)
            : this(assetType, config, null)
        {
            // Runs after the three-argument constructor has checked and stored _config and set the
            // port, so the connector is built from a validated config. Session is read with ?., so
            // a null Session gives the connector a null telemetry value.
            _connection = new ThreeParConnector(Trace, _config, Session?.Telemetry);
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ThreeParAdaptor" /> class.
        /// </summary>
        public ThreeParAdaptor(IAssetType assetType, ThreeParConfig config, IThreeParConnector customConnector)
            : base(assetType)
        {
            // These checks come first, so a bad config fails at construction rather than at the
            // first command.
            Enforce.NotNull(config, nameof(config));
            _config = config;

            // Host and User must each contain non-whitespace text.
            Enforce.NotNullOrWhitespace(_config.Host, "Host");

            Enforce.NotNullOrWhitespace(_config.User, "User");
            // Password is only checked for null, unlike Host and User. The port default that
            // follows writes 22 into the caller's config object itself when Port is 0.
            Enforce.NotNull(_config.Password, "Password");

            // 3Par ssh port is 22
            if (_config.Port == 0) _config.Port = 22;

            // Callers can supply any IThreeParConnector here. The two-argument constructor's value
            // is null at this point and is replaced right after.
            _connection = customConnector;

            // Target folder for raw files
            TargetFolder = "InstanceCollection";

            Trace.Debug("New instance of ThreeParAdaptor created.");
        }

        /// <summary>
        /// Runs two optional version commands, one progress step each, and packs their output with
        /// the configured Host and User into a ThreeParInformation.
        /// </summary>
        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            // Check the cancellationToken so collection can be stopped
            cancellationToken.ThrowIfCancellationRequested();

            Trace.Debug("Initializing ThreePar Adaptor...");

            // Two steps, one for each RunCommand below. The object initializer awaits them in
            // order, so showversion -s finishes before showwsapi starts.
            var progress = new StepProgressHandler(progressReport, 2, Trace);

            // Both commands use isOptional: true, so an array that rejects one of them still
            // initializes, with whatever RunCommand returns for that field.
            var assetInfo = new ThreeParInformation
            {
                Host = _config.Host,
                User = _config.User,
                Version = await _connection.RunCommand($"showversion -s",
                    progress.NextStepProgress(),
                    cancellationToken, isOptional: true, commandTimeoutSecs: 90),
                ApiVersion = await _connection.RunCommand($"showwsapi",
                    progress.NextStepProgress(),
                    cancellationToken, isOptional: true, commandTimeoutSecs: 90)
            };

            Trace.Debug("ThreePar Adaptor is initialized.");

            // Both steps have been used by now, so the handler is closed with its final message.
            progress.Complete("Initialized.");
            // JObject.FromObject serializes the public properties of ThreeParInformation with
            // Newtonsoft.Json.
            return (JObject.FromObject(assetInfo));
        }

        /// <summary>
        /// Used for the configAndPerformance gather type, whose OptionsClass in the manifest is
        /// ThreeParPerformanceOptions. A null options object is treated as a duration of zero, so
        /// only the configuration gather runs.
        /// </summary>
        public async Task GatherAsync(ThreeParPerformanceOptions options, IManifestConsumer entries, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Check the cancellationToken so collection can be stopped
            cancellationToken.ThrowIfCancellationRequested();
            // Duration in days. 0 means no performance data is collected.
            uint performanceDuration = options?.PerformanceDurationDays ?? 0;

            // One step covers the whole configuration gather and each of the four srstat commands
            // takes one more, giving 5. The configuration gather splits its single step into its
            // own 14.
            var configProgress = new StepProgressHandler(progress, performanceDuration == 0 ? 1 : 5, Trace);

            // Configuration is collected first and awaited to completion before any performance
            // command starts.
            await GatherAsync(entries, configProgress.NextStepProgress(), cancellationToken);

            // With a zero duration, the one-step handler is closed and the method returns without
            // running any srstat command.
            if (performanceDuration == 0)
            {
                configProgress.Complete();
                return;
            }

            Trace.Info($"Collecting Performance with duration {performanceDuration} next...");

            // srstatvlun - Displays system activity for virtual volumes
            var timeSeriesDataVlunGroupBy = await _connection.RunCommand($"srstatvlun -btsecs -{performanceDuration}d",
                                                                         configProgress.NextStepProgress(),
                                                                         cancellationToken, isOptional: false, commandTimeoutSecs: 90);
            // The day count is formatted straight into each command, so a duration of 7 gives
            // srstatvlun -btsecs -7d. All four performance commands pass isOptional: false.
            await entries.Add(await MakeManifestEntry<TempFile>($"srstatvlun.txt", timeSeriesDataVlunGroupBy), cancellationToken);

            // Fpg's
            var timeSeriesDataFsFpg = await _connection.RunCommand($"srstatfsfpg -btsecs -{performanceDuration}d",
                                                                   configProgress.NextStepProgress(),
                                                                   cancellationToken, isOptional: false, commandTimeoutSecs: 90);
            // Each performance result is added to the manifest before the next command runs, so
            // entries appear in command order.
            await entries.Add(await MakeManifestEntry<TempFile>($"srstatfsfpg.txt", timeSeriesDataFsFpg), cancellationToken);

            // CPU's
            var timeSeriesSRStatCpu = await _connection.RunCommand($"srstatcpu -btsecs -{performanceDuration}d",
                                                                   configProgress.NextStepProgress(),
                                                                   cancellationToken, isOptional: false, commandTimeoutSecs: 90);
            await entries.Add(await MakeManifestEntry<TempFile>($"srstatcpu.txt", timeSeriesSRStatCpu), cancellationToken);

            // The same vlun statistics again, with -attime, -daily and -groupby vv_name. The
            // result is saved under its own name, srstatvlun_gname.txt, so it stays separate from
            // srstatvlun.txt.
            var timeSeriesDataVlun_GName = await _connection.RunCommand($"srstatvlun -attime -btsecs -{performanceDuration}d -daily -groupby vv_name",
                                                                                configProgress.NextStepProgress(),
                                                                                cancellationToken, isOptional: false, commandTimeoutSecs: 90);
            await entries.Add(await MakeManifestEntry<TempFile>($"srstatvlun_gname.txt", timeSeriesDataVlun_GName), cancellationToken);

            // Reached only after all five steps have been used.
            configProgress.Complete();

            Trace.Info("Performance Collected successfully.");
        }

        /// <summary>
        ///     Gathers Array information from ThreeParAdaptor.
        /// </summary>
        /// <param name="entries">
        ///     The file consumer <see cref="IManifestConsumer" /> interface used to consume the <see cref="IManifestEntry" />
        ///     .
        ///     files inside the InstanceCollection folder.
        /// </param>
        /// <param name="progressReport">
        ///     The <see cref="IProgress{IProgressDetails}" /> interface which can be used for reporting
        ///     progress.
        /// </param>
        /// <param name="cancellationToken"> The cancellation token. </param>
        public override async Task GatherAsync(IManifestConsumer entries, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            // Check the cancellationToken so collection can be stopped
            cancellationToken.ThrowIfCancellationRequested();
            // 14 matches the number of RunCommand calls below, so adding or removing a command
            // means changing this count to keep progress aligned. The commands run one at a time,
            // each awaited before the next. Only the showversion output is changed before it is
            // saved. Each pair of newlines becomes one in a single pass, so "a\n\nb" becomes
            // "a\nb" and three newlines in a row become two.
            var progress = new StepProgressHandler(progressReport, 14, Trace);

            // Commands with isOptional: true still save a file when they fail. Commands with
            // isOptional: false stop the whole configuration gather and skip every later file.
            Trace.Info("Collecting Configuration...");
            // -------------
            // Core Version

            await entries.Add(await MakeManifestEntry<TempFile>($"showversion.txt", (await _connection.RunCommand("showversion",
                                                                                   progress.NextStepProgress(),
                                                                                   cancellationToken, isOptional: true, commandTimeoutSecs: 90)).Replace("\n\n", "\n")), cancellationToken);

            // WSAPI Version

            await entries.Add(await MakeManifestEntry<TempFile>($"showwsapi.txt", await _connection.RunCommand($"showwsapi",
                                                                                    progress.NextStepProgress(),
                                                                                    cancellationToken, isOptional: true, commandTimeoutSecs: 90)), cancellationToken);

            // System Info

            await entries.Add(await MakeManifestEntry<TempFile>($"showsys.txt", await _connection.RunCommand($"showsys",
                                                                                progress.NextStepProgress(),
                                                                                cancellationToken, isOptional: true, commandTimeoutSecs: 90)), cancellationToken);


            // Additional System Info Collection Optional

            await entries.Add(await MakeManifestEntry<TempFile>($"shownode.txt", await _connection.RunCommand($"shownode",
                                                                                        progress.NextStepProgress(),
                                                                                        cancellationToken, isOptional: false, commandTimeoutSecs: 90)), cancellationToken);

            // The token is passed to both RunCommand and entries.Add, so cancellation is also
            // observed while each command runs and while its entry is stored, not just at the
            // method's start.
            await entries.Add(await MakeManifestEntry<TempFile>($"showcage.txt", await _connection.RunCommand($"showcage",
                                                                                        progress.NextStepProgress(),
                                                                                        cancellationToken, isOptional: false, commandTimeoutSecs: 90)), cancellationToken);

            await entries.Add(await MakeManifestEntry<TempFile>($"showpd.txt", await _connection.RunCommand($"showpd",
                                                                                     progress.NextStepProgress(),
                                                                                     cancellationToken, isOptional: true, commandTimeoutSecs: 90)), cancellationToken);

            // Entry names do not always follow the command text. showcpg -space is saved as
            // ShowCPGSpace.txt and showvv -s as VolumeShow.txt, with that capitalization.
            await entries.Add(await MakeManifestEntry<TempFile>($"ShowCPGSpace.txt", await _connection.RunCommand($"showcpg -space",
                                                                                     progress.NextStepProgress(),
                                                                                     cancellationToken, isOptional: true, commandTimeoutSecs: 90)), cancellationToken);

            await entries.Add(await MakeManifestEntry<TempFile>($"VolumeShow.txt", await _connection.RunCommand($"showvv -s",
                                                                                     progress.NextStepProgress(),
                                                                                     cancellationToken, isOptional: true, commandTimeoutSecs: 90)), cancellationToken);

            await entries.Add(await MakeManifestEntry<TempFile>($"showvvcpg.txt", await _connection.RunCommand($"showvvcpg",
                                                                                    progress.NextStepProgress(),
                                                                                    cancellationToken, isOptional: false, commandTimeoutSecs: 90)), cancellationToken);

            // showpd runs twice. The plain form is saved above as showpd.txt and the -space form
            // here as showpdspace.txt.
            await entries.Add(await MakeManifestEntry<TempFile>($"showpdspace.txt", await _connection.RunCommand($"showpd -space",
                                                                                     progress.NextStepProgress(),
                                                                                     cancellationToken, isOptional: false, commandTimeoutSecs: 90)), cancellationToken);

            await entries.Add(await MakeManifestEntry<TempFile>($"showport.txt", await _connection.RunCommand($"showport",
                                                                                    progress.NextStepProgress(),
                                                                                    cancellationToken, isOptional: true, commandTimeoutSecs: 90)), cancellationToken);

            // showport also runs twice, plain and with -par, and each goes into its own entry.
            await entries.Add(await MakeManifestEntry<TempFile>($"showportpar.txt", await _connection.RunCommand($"showport -par",
                                                                                    progress.NextStepProgress(),
                                                                                    cancellationToken, isOptional: false, commandTimeoutSecs: 90)), cancellationToken);

            await entries.Add(await MakeManifestEntry<TempFile>($"showfpg.txt", await _connection.RunCommand($"showfpg",
                                                                                    progress.NextStepProgress(),
                                                                                    cancellationToken, isOptional: false, commandTimeoutSecs: 90)), cancellationToken);

            // The fourteenth and last step of the handler.
            await entries.Add(await MakeManifestEntry<TempFile>($"shownodesvc.txt", await _connection.RunCommand($"shownode -i -svc",
                                                                                    progress.NextStepProgress(),
                                                                                    cancellationToken, isOptional: false, commandTimeoutSecs: 90)), cancellationToken);
            // Closes the 14-step handler. In the options overload, this handler is itself one step
            // of the outer five-step handler.
            progress.Complete("Config Collected.");

            Trace.Info("Configuration Collected successfully.");
        }
    }
}
