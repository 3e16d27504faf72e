/*
 * Runs the upload step. InitializeStreaming creates a manifest consumer from the session, feeds it
 * the manifest entries kept in state, and commits them while pushing progress into one
 * PackagingViewModel. It then stores the uploaded manifest, saves the warnings file and keeps the
 * consumer in state for the closing screen. The view model is created once in the constructor and
 * returned by GetViewModel. Its Cancel command, after the user confirms, cancels the current
 * upload's token source and resets the wizard.
 */
using DotNetPLog;
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Consumer.Uploader;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using static System.Environment;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.ViewModels.Collectors.Common;
using SeltaRio.Helper;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Controllers.Modals.QuitControllers;
using SeltaRio.Utility.Enums;
using SeltaRio.Models.Commands;

namespace SeltaRio.Services.Collectors.Common
{
    public class UploadInformationService : IService<PackagingViewModel>
    {
        private readonly UploadController _controller;
        private readonly IStateManager _stateManager;

        private PackagingViewModel _viewModel;
        /// <summary>
        /// Replaced at the start of each InitializeStreaming; Cancel cancels whichever source is
        /// current.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private StopCollectorController _stopCollectorController;

        public UploadInformationService(UploadController controller, IStateManager stateManager)
        {
            _controller = controller;
            _stateManager = stateManager;
            _viewModel = new PackagingViewModel();

            _viewModel.CancelButtonAction = new RelayCommand(x => Cancel());
        }

        private void Cancel()
        {
            _stopCollectorController = new StopCollectorController(ExitCodes.COLLECTOR_RUN_CANCELLED);

            // Only a confirmed warning cancels. If the user declines, the upload keeps running and
            // the controller object stays in the field.
            if (_stopCollectorController.ShowWarning())
            {
                _stopCollectorController = null;
                _cancellationTokenSource.Cancel();

                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None);
            }
        }

        public async Task<bool> InitializeStreaming()
        {
            // Progress is zeroed and the start time stamped before any work begins. The format
            // gives month/day/year, 24-hour time and the UTC offset in parentheses.
            SetStartTime();
            _cancellationTokenSource = new CancellationTokenSource();

            var projectName = _stateManager.Get<string>("ProjectName");
            string assetType = string.Empty;
            if (_stateManager.Contains<string>("AssetType"))
            {
                assetType = _stateManager.Get<string>("AssetType");
            }

            // Progress<T> captures the synchronization context when constructed, so when built on
            // the UI thread its handler updates the bound progress value on that thread.
            var progress = new Progress<IProgressDetails>();
            progress.ProgressChanged += (s, p) => UpdateProgress(p.ProgressPercentage);

            var uploaderConfig = new UploaderConfig
            {
                ProjectName = projectName
            };

            // Commit the asset to the applicable ingestor.
            try
            {
                // Order matters: entries are added before CommitAsync, and the manifest and
                // consumer are stored only after the commit succeeds.
                var consumer = await AppRunner.CollectorSession.MakeManifestConsumerAsync(uploaderConfig, default, _cancellationTokenSource.Token);
                
                var entries = _stateManager.Get<BlockingCollection<IManifestEntry>>("ManifestEntries");
                await consumer.Add(entries, _cancellationTokenSource.Token);
                
                await consumer.CommitAsync(progress, _cancellationTokenSource.Token);
                
                _stateManager.Add("ManifestUploaded", consumer.Manifest);
                await consumer.SaveWarningsFile(_cancellationTokenSource.Token);
                // An existing "Consumer" entry is left in place, not overwritten.
                if (!_stateManager.Contains<IManifestConsumer>("Consumer"))
                {
                    _stateManager.Add("Consumer", consumer);
                }
            }
            catch (OperationCanceledException)
            {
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
            _viewModel.ProgressBarProgress = 0.00;
            _viewModel.StartTime = DateTime.Now.ToString("MM/dd/yyyy, HH:mm (zzz)");
        }

        public void UpdateProgress(double progress)
        {
            _viewModel.ProgressBarProgress = progress;
        }

        public PackagingViewModel GetViewModel()
        {
            return _viewModel;
        }
    }
}
