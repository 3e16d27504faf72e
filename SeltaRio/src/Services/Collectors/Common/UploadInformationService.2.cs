/*
 * Runs the upload step of a collector. InitializeStreaming stamps a start time and builds an
 * uploader consumer for the project name held in state. It feeds that consumer the manifest-entry
 * collection from state and commits it, while progress reports drive the view model's progress
 * bar. On success the consumer's manifest is stored under StateKeys.ManifestUploaded and true is
 * returned, and a cancellation returns false instead. Cancel and the running upload share one
 * token source, so Cancel depends on InitializeStreaming having created it. After the user
 * confirms the stop warning, Cancel cancels that token and resets the collector process.
 */
using DotNetPLog;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Modals.QuitControllers;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors.Common;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Consumer.Uploader;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace SeltaRio.Services.Collectors.Common
{
    public class UploadInformationService : IService<PackagingViewModel>
    {
        private readonly UploadController _controller;
        private readonly IStateManager _stateManager;

        private PackagingViewModel _viewModel;
        private CancellationTokenSource _cancellationTokenSource;
        private StopCollectorController _stopCollectorController;

        public UploadInformationService(UploadController controller, IStateManager stateManager)
        {
            _controller = controller;
            _stateManager = stateManager;
            _viewModel = new PackagingViewModel();

            // The Cancel command is bound once here, because the view model lives as long as the
            // service.
            _viewModel.CancelButtonAction = new RelayCommand(x => Cancel());
        }

        private void Cancel()
        {
            _stopCollectorController = new StopCollectorController(ExitCodes.COLLECTOR_RUN_CANCELLED);

            // The token is cancelled and the process reset only when the user confirms the
            // warning. Otherwise the upload keeps running.
            if (_stopCollectorController.ShowWarning())
            {
                _stopCollectorController = null;
                _cancellationTokenSource.Cancel();
                AppRunner.ResetCollectorProcess(
                    CollectorRunOutputOptions.None,
                    isCancelled: true,
                    known: true);
            }
        }

        public async Task<bool> InitializeStreaming()
        {
            SetStartTime();

            // A new source is created for each run, so Cancel affects only the most recent upload.
            _cancellationTokenSource = new CancellationTokenSource();

            var projectName = _stateManager.Get<string>(StateKeys.ProjectName);
            var assetType = _stateManager.Contains<string>(StateKeys.AssetType)
                ? _stateManager.Get<string>(StateKeys.AssetType)
                : null;

            var progress = new Progress<GartaTro.Collector.Common.Interfaces.IProgressDetails>();
            // Progress<T> posts ProgressChanged to the synchronization context captured when it is
            // constructed. This lets percentages reach the view model through the public
            // UpdateProgress.
            progress.ProgressChanged += (s, p) => UpdateProgress(p.ProgressPercentage);

            var config = new UploaderConfig()
            {
                ProjectName = projectName
            };

            try
            {
                var consumer = await AppRunner.CollectorSession.MakeManifestConsumerAsync<UploaderConfig>(
                    config,
                    null,
                    _cancellationTokenSource.Token
                    );

                var collection = _stateManager.Get<BlockingCollection<GartaTro.Collector.Next.Interfaces.IManifestEntry>>(StateKeys.ManifestEntries);

                // All entries are handed to the consumer before CommitAsync, which does the
                // reporting through progress.
                await consumer.Add(collection, _cancellationTokenSource.Token);

                await consumer.CommitAsync(progress, _cancellationTokenSource.Token);

                // The consumer is cast to IManifestConsumerInformation to reach its Manifest,
                // which later steps read from state.
                _stateManager.Add<GartaTro.Collector.Next.Interfaces.IManifestConsumable>(StateKeys.ManifestUploaded, ((GartaTro.Collector.Next.Interfaces.IManifestConsumerInformation)consumer).Manifest);
            }
            catch (OperationCanceledException)
            {
                // Only cancellation is turned into false. Any other exception propagates to the
                // caller.
                return false;
            }

            return true;
        }

        private void UpdateProgress(object sender, double e)
        {
            _viewModel.ProgressBarProgress = e;
        }

        private void SetStartTime()
        {
            _viewModel.ProgressBarProgress = 0;
            // Progress resets to zero, and the start time shows month/day/year, 24-hour time and a
            // UTC offset such as "(+02:00)".
            _viewModel.StartTime = DateTime.Now.ToString("MM/dd/yyyy, HH:mm (zzz)");
        }

        public void UpdateProgress(double progress)
        {
            _viewModel.ProgressBarProgress = progress;
        }

        public PackagingViewModel GetViewModel() => _viewModel;
    }
}
