/*
 * Runs the gathering step and keeps its progress page current. SetPartialModel fills the start
 * time, projected end and targets from the state manager and starts a one-second countdown.
 * StartCollecting reads "CollectionType", "AssetAdaptor" and optional "Options", then awaits the
 * adaptor's Gather with a progress reporter and a new cancellation source. It stores the result
 * under "ManifestEntries". The Stop command asks for confirmation and, if accepted, cancels that
 * source, so StartCollecting must already have run before Stop is used. Whether gathering succeeds
 * or fails, the countdown stops and any open stop warning is closed.
 */
using DotNetPLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GartaTro.Collector.Common.Interfaces;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Modals.QuitControllers;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors.Common;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Enums;
using SeltaRio.Models.ViewModels.Collectors.Shared;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.Entities;
using GartaTro.Collector.Next.Interfaces;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Windows.Threading;

namespace SeltaRio.Services.Collectors.Shared
{
    public class GatheringRunProgressService : IService<GatheringRunViewModel>
    {
        private IStateManager _stateManager;
        private GatheringRunViewModel _viewModel;
        private CancellationTokenSource _cancellationTokenSource;
        private GatheringProgressController _controller;
        private DispatcherTimer _dispatcherTimer;
        /// <summary>
        /// Non-null only from its creation until ShowWarning returns, which lets CloseStopCollector
        /// close the warning if gathering ends first.
        /// </summary>
        private StopCollectorController _stopCollectorController = null;

        public GatheringRunProgressService(GatheringProgressController controller, IStateManager stateManager)
        {
            _stateManager = stateManager;
            _controller = controller;
            _viewModel = new GatheringRunViewModel()
            {
                StartTimeLabel = Strings.GetString(Strings.StringIndex.StartTime),
                ProjectedEndTimeLabel = Strings.GetString(Strings.StringIndex.ProjectedEndTime),
                TimeRemainingLabel = Strings.GetString(Strings.StringIndex.TimeRemaining),
                StopButtonText = Strings.GetString(Strings.StringIndex.StopButtonText)
            };
            // Starts at zero with blank end and remaining times until SetPartialModel fills them.
            _viewModel.ProgressBarProgress = 0.0D;
            _viewModel.EndTime = null;
            _viewModel.TimeRemaining = null;
        }

        private void StopCollection()
        {
            _stopCollectorController = new StopCollectorController(ExitCodes.COLLECTOR_RUN_ABORTED);
            var stopRun = _stopCollectorController.ShowWarning();
            _stopCollectorController = null;
            if (stopRun)
            {
                _cancellationTokenSource.Cancel();
            }
        }

        internal bool IsBeingBackedUp()
        {
            // False when the key is absent; only a stored true gives true.
            return _stateManager.Contains<bool>("IsBeingBackedUp") && _stateManager.Get<bool>("IsBeingBackedUp");
        }

        public void SetPartialModel()
        {
            _viewModel.TimeRemaining = null;
            _viewModel.EndTime = null;
            var startTime = DateTime.Now;
            // Formats as month/day/year, a 12-hour clock with AM/PM designator, and the local UTC
            // offset.
            _viewModel.StartTime = startTime.ToString("MM/dd/yyyy, hh:mm tt (zzz)");

            // With no duration in state there is no projected end and no countdown timer.
            if (_stateManager.Contains<double>("CollectionDurationSeconds"))
            {
                var collectionDurationSeconds = _stateManager.Get<double>("CollectionDurationSeconds");
                var projectedEndTime = startTime.AddSeconds(collectionDurationSeconds);
                _viewModel.EndTime = projectedEndTime.ToString("MM/dd/yyyy, hh:mm tt (zzz)");

                // A DispatcherTimer ticks on the dispatcher thread that created it, so each tick
                // can update the view model directly.
                _dispatcherTimer = new DispatcherTimer(DispatcherPriority.Background);
                _dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
                _dispatcherTimer.Tick += new EventHandler((object sender, EventArgs e) => TimeRemainingCountDown(sender, e, projectedEndTime));
                _dispatcherTimer.Start();
            }

            if (_stateManager.Contains<TargetsInformation>("Targets"))
            {
                var targetsInformation = _stateManager.Get<TargetsInformation>("Targets");
                _viewModel.Targets = new ObservableCollection<TargetViewModel>(targetsInformation.Targets);
                _viewModel.TargetHeaderLabel = targetsInformation.TargetHeader;
                _viewModel.StatusHeaderLabel = targetsInformation.StatusHeader;
            }
        }

        private void TimeRemainingCountDown(object sender, EventArgs e, DateTime projectedEndTime)
        {

            TimeSpan remainingTime = projectedEndTime - DateTime.Now;

            // TimeSpan.Hours only runs from 0 to 23, so whole days are folded in. Example: 1 day 2
            // h 5 m 9 s gives 24 + 2 = 26 and displays "26:05:09".
            var additionalTime = remainingTime.Days * 24; // 24 = Number of hour in a day.

            var totalHours = remainingTime.Hours + additionalTime;

            var hoursDisplay = string.Format("{0:D2}", totalHours);

            var remainingTimeDisplay = string.Format("{0}:{1:D2}:{2:D2}", hoursDisplay, remainingTime.Minutes, remainingTime.Seconds);

            _viewModel.TimeRemaining = remainingTimeDisplay;

            // Stops once the projected end has passed or the bar reaches 100; the tick that stops
            // the timer still writes its value first.
            if (remainingTime <= TimeSpan.Zero || _viewModel.ProgressBarProgress >= 100.0D)
            {
                _dispatcherTimer.Stop();
            }
        }

        public async Task<bool> StartCollecting()
        {
            var collectionType = _stateManager.Get<string>("CollectionType");

            var assetAdaptor = _stateManager.Get<IAssetAdaptor>("AssetAdaptor");

            JObject options = null;

            // A missing or null "Options" entry leaves options null; otherwise the object is
            // converted to a JObject.
            if (_stateManager.Contains<object>("Options"))
            {
                var optionsObject = _stateManager.Get<object>("Options");
                if (optionsObject != null)
                {
                    options = JObject.FromObject(optionsObject);
                }
            }

            // Progress<double> raises ProgressChanged on the synchronization context captured
            // here, and that is where UpdateProgress runs.
            var progress = new Progress<double>();
            progress.ProgressChanged += UpdateProgress;
            _cancellationTokenSource = new CancellationTokenSource();

            if (assetAdaptor != null)
            {
                BlockingCollection<IManifestEntry> manifestEntries = default;
                try
                {
                    manifestEntries = await assetAdaptor.Gather(collectionType, options, progress, _cancellationTokenSource.Token);
                }
                catch (OperationCanceledException canceled)
                {
                    AppRunner.Trace.Info($"[{GetType().Name}].[StartCollecting] - Cancelled while gathering information", canceled);
                    throw canceled;
                }
                catch (Exception ex)
                {
                    AppRunner.Trace.Error($"[{GetType().Name}].[StartCollecting] - Error while gathering information", ex);
                    throw ex;
                }
                finally
                {
                    // Runs on every outcome so a pending stop warning and the countdown do not
                    // outlast the gather.
                    CloseStopCollector();

                    _dispatcherTimer?.Stop();
                }
                // Reached only when Gather returned. With a null adaptor nothing is stored and
                // true is still returned.
                _stateManager.Add("ManifestEntries", manifestEntries);
            }
            return true;
        }

        private void CloseStopCollector()
        {
            if (_stopCollectorController != null)
            {
                // Closing is queued through AppRunner.BeginInvoke. The null check is repeated
                // inside because the field may be cleared before the queued action runs.
                AppRunner.BeginInvoke(() =>
                {
                    _stopCollectorController?.CloseModal();
                });
            }
        }

        public bool ShouldBeUploaded()
        {
            // Get is called without a Contains check, so "UploadOption" must already be in state.
            return _stateManager.Get<CollectorRunOutputOptions>("UploadOption")
                .Equals(CollectorRunOutputOptions.UploadNow);
        }

        private void UpdateProgress(object sender, double e)
        {
            this._viewModel.ProgressBarProgress = e;
        }

        private void UpdateProgress(object sender, IProgressDetails e)
        {
            this._viewModel.ProgressBarProgress = e.ProgressPercentage;
            this._viewModel.StatusHeaderLabel = e.Message;
        }

        public void UpdateProgress(double progress)
        {
            this._viewModel.ProgressBarProgress = progress;
        }

        public GatheringRunViewModel GetViewModel()
        {
            // The Stop command is reattached on each call, replacing any earlier one.
            _viewModel.StopButtonAction = new RelayCommand(x => StopCollection());
            return _viewModel;
        }
    }
}
