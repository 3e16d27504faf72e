/*
 * Runs the Dossier scan each time its step becomes active. It reads the scan config and output
 * location from shared state and may raise the collector log level. It then opens an asset
 * connection and a manifest writer, gathers into the writer and commits it. ProceedToGather wraps
 * this work so that cleanup runs on every outcome. The flow then advances on success, or returns
 * to the first step on cancellation or error, with an error modal shown for errors. Progress is
 * split into three outer steps, the last of which RunGather splits into two.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Dossier;
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Dossier;
using SeltaRio.Services.Windows.Collectors.State;
using SeltaRio.Utility;
using SeltaRio.Utility.Handler;
using GartaTro.AssetType.Dossier.Config;
using GartaTro.AssetType.Dossier.Models;
using GartaTro.Collector;
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Consumer.SaveToDossier.Config;

namespace SeltaRio.Controllers.Windows.Collectors.Dossier
{
    [ExcludeFromCodeCoverage]
    public class ScanController : LinkedListBaseController<_ScanControl, ScanService>
    {
        private readonly IStateManager _stateManager;
        private Timer _pathUpdateTimer;

        public ScanController(IStateManager stateManager)
            : base(new _ScanControl())
        {
            _stateManager = stateManager;
            _service = new ScanService(this);

            var viewModel = _service.GetViewModel();

            Panel.DataContext = viewModel;
        }

        protected override async void OnActive()
        {
            // Reset before anything reads the token, so every await in this run uses the token as
            // it stands after this call.
            _service.ResetCancellationToken();

            // Expects DossierScanConfig to be in state already. Its OnPathsUpdate callback is
            // reassigned on each activation to forward path reports to this service.
            var config = _stateManager.Get<DossierConfig>("DossierScanConfig");
            config.OnPathsUpdate = updateReport =>
            {
                _service.PathCallBack2(updateReport);

            };
            var consumerConfig = new SaveToDossierConfig();
            var storedPath = _stateManager.Get<string>("FilePath");
            var fileName = _stateManager.Get<string>("FileName");
            // Example: FilePath "out" and FileName "a.dossier" combine to "out\a.dossier" on
            // Windows. That path is also stored under the success key for ExcelPath.
            consumerConfig.Path = Path.Combine(storedPath, fileName);
            _stateManager.Add(SuccessKeyHelper.GetKeyString(SuccessKey.ExcelPath), consumerConfig.Path);

            // When verbosity is on, the current level is saved under SavedLogLevel before Verbose
            // is set. ScanCleanup restores it under the same condition.
            if (_stateManager.Get<bool>("DossierVerbosity"))
            {
                var savedLogLevel = AppRunner.CollectorSession.Log.MinLogLevel;

                AppRunner.CollectorSession.Log.MinLogLevel = LogLevel.Verbose;

                _stateManager.Add("SavedLogLevel", savedLogLevel);
            }

            // This is the root progress sink. StepProgressHandler divides it into three steps, one
            // for each NextStepProgress call below.
            var progress = new Progress<IProgressDetails>();

            progress.ProgressChanged += (s, e) =>
            {
            };

            var stepper = new StepProgressHandler(progress, 3, AppRunner.Trace);

            // These calls are awaited, and ProceedToGather handles their failures the same way
            // as gather failures.
            await ProceedToGather(async () =>
            {
                var adaptor =
                    await AppRunner.CollectorSession.MakeAssetConnectionAsync(config,
                        stepper.NextStepProgress("Initializing Gather..."), _service.CancellationToken.Token);

                var writer =
                    await AppRunner.CollectorSession.MakeManifestConsumerAsync(consumerConfig,
                        stepper.NextStepProgress("Initializing Writer..."), _service.CancellationToken.Token);

                // The writer is stored under Consumer so other holders of the state manager can
                // reach it.
                _stateManager.Add("Consumer", writer);

                // The service gets the configured paths only after both the connection and the
                // writer have been created.
                _service.SetPaths(config.Paths.Select(p => p.Path).ToList());

                // The third outer step's progress is passed down, and RunGather splits it into
                // gathering and writing.
                await RunGather(adaptor, writer, stepper.NextStepProgress("Begin Gather..."));
            });

            // This runs whatever the outcome, because ProceedToGather catches every exception from
            // the scan.
            stepper.Complete();
        }

        /// <summary>
        /// Awaits the given work and maps its outcome. Cancellation goes back to the first step
        /// with no message. Any other exception shows an error modal with a help button, then goes
        /// back. Success moves to the next step. ScanCleanup runs before navigation in all three
        /// paths.
        /// </summary>
        private async Task ProceedToGather(Func<Task> scan)
        {
            try
            {
                await scan();
            }
            catch (OperationCanceledException)
            {
                ScanCleanup();
                GoInitialStep();
                return;
            }
            catch (Exception ex)
            {
                ScanCleanup();
                MessageModalHandler.ShowError(
                    new ErrorDisplaySettings("Dossier Scan Error", ex) { ShowHelpButton = true });
                GoInitialStep();
                return;
            }
            ScanCleanup();
            _service.GoNext();
        }

        private async Task RunGather(IAssetAdaptor adaptor, IManifestConsumer consumer, IProgress<IProgressDetails> progress)
        {
            // Two inner steps: gathering, then writing.
            var stepper = new StepProgressHandler(progress, 2, AppRunner.Trace);

            // The gather must finish before the commit, which writes what the consumer received.
            // ConfigureAwait(false) lets the rest of this method continue off the captured UI
            // context.
            await adaptor.GatherAsync(consumer, stepper.NextStepProgress("Gathering..."), _service.CancellationToken.Token).ConfigureAwait(continueOnCapturedContext: false);

            await consumer.CommitAsync(stepper.NextStepProgress("Writing..."), _service.CancellationToken.Token).ConfigureAwait(continueOnCapturedContext: false);

            stepper.Complete();
        }

        private void ScanCleanup()
        {
            WaitCursor.DisplayDefaultCursor();
            // Contains is checked first so a run that never stored DossierVerbosity does not read
            // it. SavedLogLevel is stored only when this flag was true.
            if (_stateManager.Contains<bool>("DossierVerbosity") && _stateManager.Get<bool>("DossierVerbosity"))
            {
                AppRunner.CollectorSession.Log.MinLogLevel = _stateManager.Get<LogLevel>("SavedLogLevel");
            }

            // Closes a cancel-confirmation modal that is still open when the scan ends.
            if (_service.CancelConfirmationController != null)
            {
                _service.CancelConfirmationController.CloseModal();
            }
        }
    }
}
