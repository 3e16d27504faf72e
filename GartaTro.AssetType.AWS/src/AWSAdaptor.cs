/*
 * Collects an inventory of AWS resources and hands it to the manifest as a single JSON entry.
 * Initialization makes sure a connector exists, checks the credentials through it, and reports the
 * access key as the user. Gathering builds collector options for a fixed list of regions, picks
 * credentials, and runs seven service collectors under one orchestrating collector. The resulting
 * resources are serialized into "inventory.json". Cancellation ends gathering quietly without
 * adding any entry, while other failures are logged and rethrown.
 */
using GartaTro.AssetType.AWS.Config;
using GartaTro.AssetType.AWS.Helpers;
using GartaTro.Cloud.Aws.Collector;
using GartaTro.Cloud.Aws.Collector.Clients;
using GartaTro.Cloud.Aws.Collector.Collectors;
using GartaTro.Cloud.Aws.Collector.Collectors.Ec2;
using GartaTro.Cloud.Aws.Collector.Collectors.Ecs;
using GartaTro.Cloud.Aws.Collector.Collectors.Efs;
using GartaTro.Cloud.Aws.Collector.Collectors.Eks;
using GartaTro.Cloud.Aws.Collector.Collectors.Rds;
using GartaTro.Cloud.Aws.Collector.Collectors.S3Buckets;
using GartaTro.Cloud.Aws.Collector.Collectors.S3Glacier;
using GartaTro.Cloud.Aws.Collector.Model;
using GartaTro.Cloud.Aws.Collector.Utilities.Logging;
using GartaTro.Cloud.Aws.Collector.Utilities.Progress;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LOTrace = GartaTro.Collector.Common.Trace;
using COMMON_INTERFACES = GartaTro.Collector.Common.Interfaces;
using AWSCollector = GartaTro.Cloud.Aws.Collector;
using LogLevel = GartaTro.Cloud.Aws.Collector.Utilities.Logging.LogLevel;

namespace GartaTro.AssetType.AWS
{
    /// <summary>
    /// Registers the adaptor under the name "AWS". The embedded JSON names AWSConfig as the
    /// configuration class and declares one gather type, "config", with no options class.
    /// </summary>
    [AdaptorConfig("AWS", "AWS", "AWS Asset collector", AdaptorFlag.None, null,
        "{'ConfigClass':'GartaTro.AssetType.AWS.Config.AWSConfig, GartaTro.AssetType.AWS, Version=1.0.0.0', \r\n" +
        "                       'GatherTypes':[\r\n" +
        "                        {'GatherType':'config', 'OptionsClass': null}\r\n" +
        "                       ]\r\n" +
        "                      }")]
    public class AWSAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Supplies the access key reported as the user and the key pair preferred by GetInfo.
        /// </summary>
        private readonly AWSConfig _config;

        /// <summary>
        /// Not readonly, because InitializationCallback creates a connector when this is still
        /// null.
        /// </summary>
        private IAWSConnector _connection;

        /// <summary>
        /// Default AWS Constructor
        /// </summary>
        public AWSAdaptor(IAssetType assetType, AWSConfig config)
            : base(assetType)
        {
            // A null config throws here, before any field is assigned or a connector is built.
            Enforce.NotNull(config, nameof(config));

            _config = config;

            TargetFolder = "Collection";

            // Make connection object with config
            _connection = new AWSConnector(Trace, config);

            Trace.Debug("New instance of AWSAdaptor created.");
        }

        /// <summary>
        /// Testing purpose Constructor
        /// </summary>
        /// <param name="customConnector">Used for mocking purpose</param>
        public AWSAdaptor(IAssetType assetType, AWSConfig config, IAWSConnector customConnector)
            : base(assetType)
        {
            Enforce.NotNull(config, nameof(config));

            _config = config;

            TargetFolder = "Collection";

            // The injected connector is stored as given; if it is null, a real AWSConnector is
            // created during initialization.
            _connection = customConnector;

            Trace.Debug("New instance of AWSAdaptor created.");
        }

        /// <summary>
        /// Runs synchronously and wraps its result in a completed task. Only the access key is put
        /// in the returned JSON, never the secret. If ValidateCredentials throws, the exception
        /// leaves this method and no result is produced.
        /// </summary>
        protected override Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Debug("Initializing AWS Adaptor...");

            var progressHandler = new Collector.Common.Progress.StepProgressHandler(progress, 2, Trace);

            // Covers the test constructor when it is given a null connector.
            if(_connection == null)
            {
                _connection = new AWSConnector(Trace, _config);
            }

            var information = new AWSInformation
            {
                User = _config.AccessKey
            };

            Trace.Debug("AWS Adaptor is initialized.");

            // This is the only step that contacts AWS during initialization; progress is reported
            // only after it returns.
            _connection.ValidateCredentials();

            // Jumps straight to 100 percent, because there are no intermediate steps to report.
            progress.Report((Collector.Common.Progress.ProgressDetails)100d);

            return Task.FromResult<JObject>(JObject.FromObject(information));
        }

        /// <summary>
        /// Gets all required info from AWS
        /// </summary>
        private async Task<AwsResources> GetInfo(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Stays null if collection is canceled, and GetInfo returns that null.
            AwsResources response = null;
            // Performance data is not queried; us-east-1 is the default region.
            var options = new AWSCollector.Config
            {
                DefaultRegion = "us-east-1",
                QueryPerformanceData = false
            };
            // A fixed list of 23 regions, with no lookup at run time.
            options.AllRegions.AddRange(new List<string>
                                        {"us-east-1",
                                            "us-east-2",
                                            "us-west-1",
                                            "us-west-2",
                                            "eu-north-1",
                                            "eu-west-1",
                                            "eu-west-2",
                                            "eu-west-3",
                                            "eu-central-1",
                                            "eu-south-1",
                                            "ap-east-1",
                                            "ap-northeast-1",
                                            "ap-northeast-2",
                                            "ap-northeast-3",
                                            "ap-south-1",
                                            "ap-southeast-1",
                                            "ap-southeast-2",
                                            "sa-east-1",
                                            "cn-north-1",
                                            "cn-northwest-1",
                                            "ca-central-1",
                                            "me-south-1",
                                            "af-south-1"});
            // Every listed region is selected, so each collector covers all 23 regions.
            options.SelectedRegions.AddRange(options.AllRegions);

            string awsAccessKey, awsSecretAccessKey;
            // Both values must be non-blank to be used. If either one is blank, both the key and
            // the secret come from AwsCollector.GetCredentials instead.
            if (!string.IsNullOrWhiteSpace(_config.AccessKey) && !string.IsNullOrWhiteSpace(_config.AccessKeySecret))
            {
                awsAccessKey = _config.AccessKey;
                awsSecretAccessKey = _config.AccessKeySecret;
            }
            else
            {
                (awsAccessKey, awsSecretAccessKey) = AwsCollector.GetCredentials();
            }
            var credentials = new Credentials()
            {
                AccessKeyId = awsAccessKey,
                SecretAccessKey = awsSecretAccessKey
            };

            // One logger, one client factory and one options object are shared by all seven
            // collectors and the orchestrator.
            ILogger logger = new AwsLogger(Trace);
            IAwsClientFactory awsClientFactory = new AwsClientFactory(logger, credentials);
            var collectors = new List<ICollector>
                             {
                                 new Ec2Collector(options, logger, awsClientFactory),
                                 new S3BucketsCollector(options, logger, awsClientFactory),
                                 new S3GlacierCollector(options, logger, awsClientFactory),
                                 new EfsCollector(options, logger, awsClientFactory),
                                 new RdsCollector(options, logger, awsClientFactory),
                                 new EksCollector(options, logger, awsClientFactory),
                                 new EcsCollector(options, logger, awsClientFactory)
                             };
            var aws = new AwsCollector(options, logger, awsClientFactory, collectors);
            // The progress denominator: 30 plus the 7 collectors, which gives 37.
            var count = 30 + collectors.Count;

            // Progress<T> runs this handler on the context captured when it was created, so
            // reports may arrive after the collector has moved on.
            var p = new Progress<ProgressAwsState>(prg =>
            {
                // The raw value n is reported as n * 100 / (100 * count), which equals n divided
                // by count, so with count = 37 it is n / 37.
                var n = (prg.Completed - 100) + (prg.Completed * prg.ProgressPercentage);
                progress.Report((Collector.Common.Progress.ProgressDetails)(double)(n * 100 / (100 * count)));
            });

            // Cancellation is swallowed here, so the method returns null when collection is
            // canceled; other failures are logged and rethrown.
            try
            {
                // The scope logs at Info level around the whole collection and records the total
                // item count once the call succeeds.
                using (var scope = new LoggerScope(logger, LogLevel.Info, "Collecting all AWS resources"))
                {
                    // The adapter progress p is passed here, not the caller's progress, so the
                    // collector's reports are rescaled before they reach the caller.
                    response = await aws.GetAwsResourcesAsync(p, cancellationToken);
                    scope.Completed(response.TotalItems);
                }
            }

            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                // call has been canceled, no further operation
            }
            catch (Exception ex)
            {
                Trace.Error($"AWSAdapter caught exception in GetInfo(): {ex}");
                // The bare throw keeps the original stack trace.
                throw;
            }

            return response;
        }

        /// <summary>
        /// Creates a three-step progress handler but only starts one step before calling Complete.
        /// </summary>
        public async override Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Trace.Info("Collecting Configuration...");
            var progress = new Collector.Common.Progress.StepProgressHandler(progressReport, 3, Trace);

            progress.NextStep("Gathering information...");
            // Gets the raw progressReport, so percentages from GetInfo go directly to the caller
            // rather than through the step handler.
            var awsResources = await GetInfo(progressReport, cancellationToken);

            // GetInfo returns null on cancellation, so this return skips serializing and adds no
            // manifest entry.
            if(cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // The entry name "inventory.json" is what ExcelGenerator searches for, by substring,
            // to find this data.
            await consumer.Add(await MakeManifestEntry<TempFile>($"inventory.json", JObject.FromObject(awsResources)),
                                cancellationToken);

            progress.Complete();

            Trace.Info("Configuration Collected successfully.");
        }
    }
}
