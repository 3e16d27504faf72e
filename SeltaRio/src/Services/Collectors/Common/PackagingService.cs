/*
 * Writes the collected data to disk as an inventory spreadsheet or a package file, reporting
 * percentage progress into a view model and letting the user cancel. InitializePackaging reads the
 * folder, file name, backup flag, output option and collected data from the shared state manager.
 * It then asks the collector session for a consumer configured for that format, feeds it either
 * the uploaded manifest or the queued entries, saves a warnings file and commits. Each stage gets
 * its own cancellation source, and Cancel signals whichever source is current once the user
 * confirms a warning.
 */
using DotNetPLog;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Modals.QuitControllers;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors.Common;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Consumer.SaveToExcel;
using GartaTro.Consumer.SaveToSIOKIT;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace SeltaRio.Services.Collectors.Common
{
    public class PackagingService : IService<PackagingViewModel>
    {
        private readonly PackagingController _controller;
        private readonly IStateManager _stateManager;
        private PackagingViewModel _viewModel;
        private CancellationTokenSource _cancellationTokenSource;
        private StopCollectorController _stopCollectorController;
        /// <summary>
        /// Read from state in InitializePackaging. When true, Cancel stops the work without
        /// resetting the collector process.
        /// </summary>
        private bool _isBackedup;

        public PackagingService(PackagingController controller, IStateManager stateManager)
        {
            _controller = controller;
            _stateManager = stateManager;
            _viewModel = new PackagingViewModel();

            Action<object> cancelButtonAction = (x) => { Cancel(); };

            _viewModel.CancelButtonAction = new RelayCommand(cancelButtonAction);
        }

        private void Cancel()
        {
            // The field is non-null only until ShowWarning returns, which is the only window in
            // which CloseCancelModal can reach the dialog.
            _stopCollectorController = new StopCollectorController(ExitCodes.COLLECTOR_RUN_CANCELLED);
            var result = _stopCollectorController.ShowWarning();
            _stopCollectorController = null;

            // Declining the warning leaves packaging running.
            if (!result)
                return;

            _cancellationTokenSource.Cancel();
            if (!_isBackedup)
            {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None);
            }
        }

        public async Task<bool> InitializePackaging()
        {
            SetStartTime();
            var path = _stateManager.Get<string>("FilePath");
            var fileName = _stateManager.Get<string>("FileName");
            _isBackedup = _stateManager.Get<bool>("IsBeingBackedUp");

            object siokitConfig;
            object commitOptions;
            string extension;

            // InventoryMode writes an .xlsx whose path and name sit in the consumer config, with
            // no commit options. CreatePackage, Backup, and UploadNow during a backup write a
            // .siokit whose path and name travel in the commit options. UploadNow without a
            // backup, or any other value, throws.
            switch (_stateManager.Get<CollectorRunOutputOptions>("UploadOption"))
            {
                case CollectorRunOutputOptions.InventoryMode:
                    extension = ".xlsx";
                    siokitConfig = new SaveToExcelConfig
                    {
                        Path = path,
                        Filename = SiokitHelper.GuaranteeExtension(fileName, extension)
                    };
                    commitOptions = null;
                    break;
                case CollectorRunOutputOptions.UploadNow when _isBackedup:
                case CollectorRunOutputOptions.CreatePackage:
                case CollectorRunOutputOptions.Backup:
                    extension = ".siokit";
                    siokitConfig = new SaveToSIOKITConfig();
                    commitOptions = new SaveToSIOKITCommitOptions
                    {
                        Path = path,
                        FileName = SiokitHelper.GuaranteeExtension(fileName, extension)
                    };
                    break;
                default:
                    throw new InvalidOperationException("Unexpected Upload Option in Packaging Options");
            }

            var progress = new Progress<IProgressDetails>();
            // Progress<T> raises ProgressChanged through the synchronization context captured
            // here, if any, so UpdateProgress runs there.
            progress.ProgressChanged += (s, p) => UpdateProgress(p.ProgressPercentage);

            //Create Consumer
            _cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = _cancellationTokenSource.Token;

            var consumer =
                await ((IManifestConsumerProvider)AppRunner.CollectorSession).MakeManifestConsumerAsync(
                    siokitConfig, null, cancellationToken);

            //Add Manifest
            if (_isBackedup)
            {
                // A fresh source per stage means Cancel reaches only the stage running at that
                // moment.
                _cancellationTokenSource = new CancellationTokenSource();
                cancellationToken = _cancellationTokenSource.Token;
                // A backup packages the whole manifest recorded as uploaded, while other runs
                // drain the blocking collection of entries gathered during collection.
                var Manifest = _stateManager.Get<IManifest>("ManifestUploaded");
                await consumer.Add(Manifest, cancellationToken);
            }
            //Add ManifestEntries
            else
            {
                _cancellationTokenSource = new CancellationTokenSource();
                cancellationToken = _cancellationTokenSource.Token;
                var manifestEntries = _stateManager.Get<BlockingCollection<IManifestEntry>>("ManifestEntries");
                await consumer.Add(manifestEntries, cancellationToken);
            }

            // Saved under the add stage's token, before the commit.
            await consumer.SaveWarningsFile(cancellationToken);

            // An earlier stored consumer is kept and never replaced.
            if (!_stateManager.Contains<IManifestConsumer>("Consumer"))
            {
                _stateManager.Add<IManifestConsumer>("Consumer", consumer);
            }

            _cancellationTokenSource = new CancellationTokenSource();
            cancellationToken = _cancellationTokenSource.Token;

            // A null commitOptions marks the spreadsheet format, whose target is already in the
            // config.
            if (commitOptions == null)
            {
                await consumer.CommitAsync(progress, cancellationToken);
            }
            else
            {
                await consumer.CommitAsync(commitOptions, progress, cancellationToken);
            }

            // Once the commit finishes, a still-open cancel warning is closed.
            CloseCancelModal();
            return true;
        }

        private void CloseCancelModal()
        {
            _stopCollectorController?.CloseModal();
        }

        private void UpdateProgress(object sender, double e)
        {
            _viewModel.ProgressBarProgress = e;
        }

        private void SetStartTime()
        {
            _viewModel.ProgressBarProgress = 0;
            // HH gives a 24-hour value, and zzz appends the local UTC offset.
            _viewModel.StartTime = DateTime.Now.ToString($"MM/dd/yyyy, HH:mm (zzz)");
        }

        public void UpdateProgress(double progress)
        {
            _viewModel.ProgressBarProgress = progress;
        }

        public PackagingViewModel GetViewModel() => _viewModel;
    }
}
