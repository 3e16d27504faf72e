/*
 * The GenAI capture run; GenAIViewModelWrapper's container and GenAICollectorRunViewModel use it. It
 * collects every chosen GPU server through the collection session's GENAI asset type (configuration
 * and performance over the run's duration) into the consumer the output option names, then commits:
 * the upload consumer under the project name for "upload now", otherwise a .siokit package at the
 * chosen file and folder. GpuServers and LocalDisks hold the run's targets, which the run screen
 * lists.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SeltaRio.GenAI.Config;
using SeltaRio.GenAI.ServerDiscovery;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using GartaTro.AssetType.GenAI.Config;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Consumer.SaveToSIOKIT;
using GartaTro.Consumer.Uploader;

namespace SeltaRio.GenAI.CollectorRun.Impl
{
    public class GenAICollectorRunModel : IGenAICollectorRunModel
    {
        private readonly IGenAIConfigModel _genAIConfigModel;
        private readonly ITrace _logger;

        public GenAICollectorRunModel(IGenAIConfigModel genAIConfigModel, ITrace logger)
        {
            _genAIConfigModel = genAIConfigModel;
            _logger = logger;
        }

        public ObservableCollection<GpuServerViewModel> GpuServers { get; } = new ObservableCollection<GpuServerViewModel>();
        public ObservableCollection<LocalDiskViewModel> LocalDisks { get; } = new ObservableCollection<LocalDiskViewModel>();

        public void PrepareCollectionRun()
        {
            GpuServers.Clear();
            LocalDisks.Clear();
        }

        public async Task StartCollectionRun(ObservableCollection<GpuServerViewModel> gpuServers,
                                             ObservableCollection<LocalDiskViewModel> localDisks,
                                             TimeSpan duration,
                                             CancellationToken cancellationToken)
        {
            // The run screen builds its targets from these collections, so they are filled on the
            // UI thread.
            AppRunner.Invoke(() =>
            {
                foreach (var server in gpuServers.ToList()) GpuServers.Add(server);
                foreach (var disk in localDisks.ToList()) LocalDisks.Add(disk);
            });

            var config = _genAIConfigModel.Configuration.Value;
            var uploadNow = config.UploadOption == CollectorRunOutputOptions.UploadNow;
            var consumer = uploadNow
                ? await AppRunner.CollectorSession.MakeManifestConsumerAsync(new UploaderConfig { ProjectName = config.ProjectName }, null, cancellationToken)
                : await AppRunner.CollectorSession.MakeManifestConsumerAsync(new SaveToSIOKITConfig(), null, cancellationToken);

            var options = new GenAIPerformanceOptions { DurationInSeconds = (uint)duration.TotalSeconds };
            foreach (var server in GpuServers)
            {
                cancellationToken.ThrowIfCancellationRequested();
                _logger.Info($"Collecting GenAI server {server.HostName}");
                var adaptor = await AppRunner.CollectorSession.MakeAssetConnectionAsync(new GartaTro.AssetType.GenAI.Config.GenAIConfig { Host = server.HostName }, null, cancellationToken);
                await adaptor.GatherAsync(options, consumer, null, cancellationToken);
            }

            if (uploadNow)
            {
                await consumer.CommitAsync(null, cancellationToken);
            }
            else
            {
                await consumer.CommitAsync(new SaveToSIOKITCommitOptions
                {
                    Path = config.SiokitFilePath,
                    FileName = SiokitHelper.GuaranteeExtension(config.SiokitFileName, ".siokit")
                }, null, cancellationToken);
            }
        }

        public void EndCollectionRun(bool userCancelled)
        {
            var config = _genAIConfigModel.Configuration.Value;
            config.EndTime = DateTime.Now;
            _genAIConfigModel.Configuration.Value = config;
            _logger.Info($"GenAI collection run ended{(userCancelled ? " by the user" : "")}.");
        }
    }
}
