/*
 * Drives a timed performance-collection screen. When the view first becomes visible, it prepares
 * the model, starts the collection run and a separate timer-driven progress task, and waits for
 * both to finish. Progress comes from wall-clock time measured against the configured duration.
 * That progress also drives a staged reveal of the connection, server, disk and GPU totals, and
 * the switch of target statuses. The target list follows the model's GPU server and local disk
 * collections through change events. A Stop command and an application exit request both go
 * through a confirmation dialog and one shared cancellation token, and a small state object tells
 * the waiting code whether the run ended by user choice or by an error.
 */
using DotNetPLog;
using SeltaRio.GenAI.Config;
using SeltaRio.GenAI.ServerDiscovery;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels;
using SeltaRio.SyvoVel.Shared;
using SeltaRio.SyvoVel.StopCollectorRun;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Exceptions;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using SeltaRio.Controls.Base;
using System.Windows.Input;
using SeltaRio.GenAI.CollectorRun;
using System.Runtime.CompilerServices;
using static DotNetPLog.Strings;

namespace SeltaRio.GenAI.CollectorRun.Impl
{
    public sealed class GenAICollectorRunViewModel : IGenAICollectorRunViewModel
    {
        private const string UserCancelledMessage = "The user cancelled the GenAI collector run";
        private readonly IGenAIConfigModel _genAIConfigModel;
        private readonly IMetaConfiguration _metaConfiguration;
        private readonly IGenAICollectorRunModel _collectorRunModel;
        private readonly IStopCollectorRunViewFactory _stopCollectorRunViewFactory;
        private readonly IServerDiscoveryViewModel _serverDiscoveryViewModel;
        private readonly IAppRunner _appRunner;
        private readonly ITrace _logger;
        private Dispatcher? _uiDispatcher;

        /// <summary>
        /// Created fresh for each run in OnViewVisibilityChanged. It stays null until then, which
        /// CancelCollectorRun checks before cancelling.
        /// </summary>
        private CancellationTokenSource _collectorRunCancellationTokenSource;
        private bool _showTargetList;
        private Field<TimeSpan> _timeRemaining;
        private double _primaryCollectionProgress;
        private string _hint;
        /// <summary>
        /// Set only when the user confirms an application exit. It tells OnViewVisibilityChanged
        /// that the run has already been ended, so it must not end it again or raise navigation
        /// events.
        /// </summary>
        private bool _applicationExitRequested;

        // Aggregated totals captured when targets are created (used for progressive aggregation of counters)
        private int _finalConnectionCount;
        /// <summary>
        /// Always equal to _finalConnectionCount, because both are taken from the number of
        /// targets.
        /// </summary>
        private int _finalServerCount;
        private int _finalDiskCount;
        private int _finalGpuCount;

        public event PropertyChangedEventHandler? PropertyChanged;
        public event EventHandler BackClicked;
        public event EventHandler NextClicked;
        public event EventHandler CancelClicked;

        /// <summary>
        /// Filled only by GpuServersChanged, which mirrors the model's GpuServers. It is not filled
        /// from the discovery view model that supplies the servers actually collected.
        /// </summary>
        public ObservableCollection<IGenAITargetViewModel> Targets { get; set; }

        /// <summary>
        /// Enabled while progress is below 100. Executing it asks for confirmation before
        /// cancelling the run.
        /// </summary>
        public ICommand Stop { get; set; }

        public StringField? CollectorRunName { get; set; }

        public Field<DateTime> StartTime { get; set; }

        public StringField? StandardCollection { get; set; }

        public StringField? TimeRemainingProgressBar { get; set; }

        public Field<TimeSpan> TimeRemaining
        {
            get
            {
                return _timeRemaining;
            }
            set
            {
                _timeRemaining = value;
                NotifyPropertyChanged(nameof(TimeRemaining));
            }
        }

        public Field<int> RemoteAndLocalConnections { get; set; }

        public Field<int> ServerCount { get; set; }

        public Field<int> DiskNodes { get; set; }

        public Field<int> GpuCount { get; set; }

        public double PrimaryCollectionProgress
        {
            get
            {
                return _primaryCollectionProgress;
            }
            set
            {
                _primaryCollectionProgress = value;
                NotifyPropertyChanged(nameof(PrimaryCollectionProgress));
            }
        }

        public bool ShowTargetList
        {
            get
            {
                return _showTargetList;
            }
            set
            {
                _showTargetList = value;
                NotifyPropertyChanged(nameof(ShowTargetList));
            }
        }

        public string StopButtonText { get; set; }

        public string StandardCollectionLabel { get; set; }

        public string TimeRemainingLabel { get; set; }

        public string TargetColumnHeader { get; set; }

        public string StatusColumnHeader { get; set; }

        public string? ServersColumnHeader { get; set; }

        public string DisksColumnHeader { get; set; }

        public string GpuCountColumnHeader { get; set; }

        public string Hint
        {
            get
            {
                return _hint;
            }
            set
            {
                _hint = value;
                NotifyPropertyChanged(nameof(Hint));
            }
        }

        /// <summary>
        /// Every dependency is required. Initialize then builds the fields and subscribes to model
        /// events, so the model collections must already exist.
        /// </summary>
        public GenAICollectorRunViewModel(
            IGenAIConfigModel genAIConfigModel,
            IMetaConfiguration metaConfiguration,
            IGenAICollectorRunModel collectorRunModel,
            IStopCollectorRunViewFactory stopCollectorRunViewFactory,
            IServerDiscoveryViewModel serverDiscoveryViewModel,
            IAppRunner appRunner,
            ITrace logger)
        {
            _genAIConfigModel = genAIConfigModel ?? throw new ArgumentNullException(nameof(genAIConfigModel));
            _metaConfiguration = metaConfiguration ?? throw new ArgumentNullException(nameof(metaConfiguration));
            _collectorRunModel = collectorRunModel ?? throw new ArgumentNullException(nameof(collectorRunModel));
            _stopCollectorRunViewFactory = stopCollectorRunViewFactory ?? throw new ArgumentNullException(nameof(stopCollectorRunViewFactory));
            _serverDiscoveryViewModel = serverDiscoveryViewModel ?? throw new ArgumentNullException(nameof(serverDiscoveryViewModel));
            _appRunner = appRunner ?? throw new ArgumentNullException(nameof(appRunner));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            Initialize();
        }

        /// <summary>
        /// Starts a run only when the view is visible and progress is still effectively zero. Once
        /// the first timer tick has moved the progress, later visibility changes do nothing.
        /// </summary>
        public async Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
        {
            bool isVisible = relatedView.Control.IsVisible;
            if (isVisible && PrimaryCollectionProgress < 0.000001)
            {
                // PrepareCollectionData must run before the progress task is created, because that
                // task computes the projected end from StartTime.Value.
                _collectorRunModel.PrepareCollectionRun();
                PrepareCollectionData();

                CollectionRunState collectionRunState = new CollectionRunState();
                _collectorRunCancellationTokenSource = new CancellationTokenSource();
                CancellationToken cancellationToken = _collectorRunCancellationTokenSource.Token;

                // Uses the same 24-hour default as PrepareCollectionData, so the displayed
                // remaining time and the timing used by both tasks agree.
                TimeSpan collectionDuration = _genAIConfigModel.Configuration.Value.CollectionDuration ?? TimeSpan.FromHours(24);

                Task collectionRunTask = CreateCollectionRunTask(collectionDuration, collectionRunState, cancellationToken);
                Task uiProgressUpdateTask = CreateUiProgressUpdateTask(collectionDuration, collectionRunState, cancellationToken);

                _logger.Debug("Created collectionRunTask and uiProgressUpdateTask");

                // Both tasks share one token. Cancelling, from the Stop command or from an exit
                // request, ends the collection and the progress polling together.
                await Task.WhenAll(new List<Task> { collectionRunTask, uiProgressUpdateTask });

                // ApplicationExitRequested has already called EndCollectionRun(true). Returning
                // here avoids ending the run twice and navigating away from a closing application.
                if (_applicationExitRequested)
                {
                    return;
                }

                if (collectionRunTask.Exception is object)
                {
                    _logger.Error("Collection run task failed", collectionRunTask.Exception);
                    throw collectionRunTask.Exception;
                }
                if (uiProgressUpdateTask.Exception is object)
                {
                    _logger.Error("UI progress update task failed", uiProgressUpdateTask.Exception);
                    throw uiProgressUpdateTask.Exception;
                }

                // The model is told how the run ended before the wizard is told to move on. A
                // cancelled run raises CancelClicked and a completed one raises NextClicked.
                EndCollectionRun(collectionRunState.UserClosed);

                if (collectionRunState.UserClosed)
                {
                    CancelClicked?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    NextClicked?.Invoke(this, EventArgs.Empty);
                }
            }
            return;
        }

        /// <summary>
        /// Clears the event invocation lists and unsubscribes from the model and app runner.
        /// Without the unsubscribes, the longer-lived model would keep this view model alive and
        /// keep updating its Targets.
        /// </summary>
        public void Dispose()
        {
            BackClicked = null;
            CancelClicked = null;
            NextClicked = null;
            PropertyChanged = null;
            Targets?.Clear();
            _collectorRunCancellationTokenSource?.Dispose();
            _appRunner.ApplicationExitRequested -= ApplicationExitRequested;
            _collectorRunModel.GpuServers.CollectionChanged -= GpuServersChanged;
            _collectorRunModel.LocalDisks.CollectionChanged -= LocalDisksChanged;
        }

        /// <summary>
        /// Labels must exist before anything else, because PrepareCollectionData and the aggregate
        /// updates write into the Field instances created there.
        /// </summary>
        private void Initialize()
        {
            InitializeLabels();
            Targets = new ObservableCollection<IGenAITargetViewModel>();
            ShowTargetList = true;
            Stop = new RelayCommand((object canExecute) => PrimaryCollectionProgress < 100.0, (object execute) =>
            {
                // The exit code passed here selects which stop dialog the factory builds.
                if (ShowCancelCollectorRunDialog(ExitCodes.COLLECTOR_RUN_CANCELLED))
                {
                    CancelCollectorRun();
                }
            });

            // From here on, every Add or Remove on the model's GPU servers or local disks rebuilds
            // targets or disk counts and recomputes the totals.
            _appRunner.ApplicationExitRequested += ApplicationExitRequested;
            _collectorRunModel.GpuServers.CollectionChanged += GpuServersChanged;
            _collectorRunModel.LocalDisks.CollectionChanged += LocalDisksChanged;
        }

        private void PrepareCollectionData()
        {
            GenAIConfig config = _genAIConfigModel.Configuration.Value;
            // The run name falls back from the project name to the file name and then to this
            // machine's DNS host name.
            CollectorRunName!.Value = config.ProjectName ?? config.SiokitFileName ?? Dns.GetHostName();
            StartTime.Value = DateTime.Now;
            TimeRemaining.Value = config.CollectionDuration ?? TimeSpan.FromHours(24);

            // Store totals so we can aggregate progressively as progress advances
            UpdateAggregatedCountsFromTargets();
        }

        /// <summary>
        /// Connections and servers both equal the number of targets, since each target is one
        /// server. Disks and GPUs are summed across targets. For example, three targets with disks
        /// 2, 0, 4 and GPUs 8, 8, 4 give 3, 3, 6 and 20. These become the final values that
        /// UpdateAggregatedCounts scales during the first 20% of progress.
        /// </summary>
        private void UpdateAggregatedCountsFromTargets()
        {
            _finalConnectionCount = Targets.Count;
            _finalServerCount = Targets.Count;
            _finalDiskCount = Targets.Sum(t => t.DiskCount);
            _finalGpuCount = Targets.Sum(t => t.GpuCount);

            RemoteAndLocalConnections.Value = _finalConnectionCount;
            ServerCount.Value = _finalServerCount;
            DiskNodes.Value = _finalDiskCount;
            GpuCount.Value = _finalGpuCount;
        }

        private void InitializeLabels()
        {
            // The string table is initialised here, before any GetString lookup below.
            DotNetPLog.Strings.Initialize();
            CollectorRunName = new StringField
            {
                Label = DotNetPLog.Strings.GetString(StringIndex.TASK_DESCRIPTION_COLLECTOR_NAME)
            };
            StartTime = new Field<DateTime>
            {
                Label = DotNetPLog.Strings.GetString(StringIndex.TASK_DESCRIPTION_COLLECTION_ESTIMATED_END_TIME)
            };
            StandardCollection = new StringField
            {
                Label = DotNetPLog.Strings.GetString(StringIndex.TASK_DESCRIPTION_COLLECTION_STANDARD_TIME_PERIOD)
            };
            TimeRemainingProgressBar = new StringField
            {
                Label = DotNetPLog.Strings.GetString(StringIndex.TASK_DESCRIPTION_COLLECTION_ESTIMATED_TIME_REMAINING)
            };
            TimeRemaining = new Field<TimeSpan>
            {
                Label = DotNetPLog.Strings.GetString(StringIndex.TASK_DESCRIPTION_COLLECTION_TIME_REMAINING)
            };
            RemoteAndLocalConnections = new Field<int>
            {
                Label = DotNetPLog.Strings.GetString(StringIndex.TASK_DESCRIPTION_COLLECTION_COLECTION_CONNECTIONS)
            };
            ServerCount = new Field<int>
            {
                Label = DotNetPLog.Strings.GetString(StringIndex.TASK_DESCRIPTION_COLLECTION_SERVER_COUNT)
            };
            DiskNodes = new Field<int>
            {
                Label = DotNetPLog.Strings.GetString(StringIndex.COLLECTION_PROGRESS_DISK_COUNT)
            };
            GpuCount = new Field<int>
            {
                Label = "GPU Count"
            };

            StopButtonText = DotNetPLog.Strings.GetString(StringIndex.TEXT_STOP_COLLECTOR_BUTTON);
            StandardCollectionLabel = DotNetPLog.Strings.GetString(StringIndex.TASK_DESCRIPTION_COLLECTION_STANDARD_TIME_PERIOD);
            TimeRemainingLabel = DotNetPLog.Strings.GetString(StringIndex.TASK_DESCRIPTION_COLLECTION_TIME_REMAINING);
            TargetColumnHeader = DotNetPLog.Strings.GetString(StringIndex.TEXT_LABEL_TARGET);
            StatusColumnHeader = DotNetPLog.Strings.GetString(StringIndex.TEXT_LABEL_STATUS);
            ServersColumnHeader = DotNetPLog.Strings.GetString(StringIndex.TEXT_LABEL_SERVERS);
            DisksColumnHeader = DotNetPLog.Strings.GetString(StringIndex.TEXT_LABEL_DISKS);
            GpuCountColumnHeader = "GPU Count";

            SetLiveUploadHint();
        }

        private void SetLiveUploadHint()
        {
            // The app URL from the meta configuration is inserted into the localised live-upload
            // text. Hint is assigned only when the text changes, which avoids a redundant change
            // notification.
            string hint = string.Format(DotNetPLog.Strings.GetString(StringIndex.TASK_DESCRIPTION_COLLECTION_LIVEUPLOAD), _metaConfiguration.AppUrl);
            if (Hint != hint)
            {
                Hint = hint;
            }
        }

        /// <summary>
        /// Takes over the exit only when at least one handler is allowed. It then marks the event
        /// handled and reports the dialog result back through the args.
        /// </summary>
        private void ApplicationExitRequested(ApplicationExitEventHandlerArgs args)
        {
            if (args.HandlingAllowedBy.Count > 0)
            {
                args.IsEventHandled = true;
                args.DidUserConfirmCancellation = ShowCancelCollectorRunDialog(args.ExitCode);
                if (args.DidUserConfirmCancellation)
                {
                    // The flag is set before cancelling, so the awaiting OnViewVisibilityChanged
                    // sees it as soon as the tasks end.
                    _applicationExitRequested = true;
                    CancelCollectorRun();
                    EndCollectionRun(userClosed: true);
                }
            }
        }

        private void EndCollectionRun(bool userClosed)
        {
            _logger.Info($"Ending GenAI collection run. User closed: {userClosed}");
            _collectorRunModel.EndCollectionRun(userClosed);
        }

        private bool ShowCancelCollectorRunDialog(ExitCodes exitCode)
        {
            // The dialog window is put on the app runner's window stack for exactly the time it is
            // shown, and closed afterwards. Only an explicit true result counts as confirmation;
            // false or null means keep running.
            IStopCollectorRunView stopCollectorRunView = _stopCollectorRunViewFactory.Get(exitCode);
            _appRunner.AddWindowToStack(stopCollectorRunView.Window);
            bool showDialog = stopCollectorRunView.ShowDialog() == true;
            _appRunner.RemoveWindowFromStack(stopCollectorRunView.Window);
            stopCollectorRunView.Close();
            return showDialog;
        }

        private void CancelCollectorRun()
        {
            // Skips the call when no run has started or cancellation is already requested. A Stop
            // followed by an exit confirmation therefore cancels only once.
            if (_collectorRunCancellationTokenSource != null && !_collectorRunCancellationTokenSource.IsCancellationRequested)
            {
                _collectorRunCancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Runs on the thread pool. The servers and disks are read from the discovery view model
        /// once, when the task starts, and handed to the model with the duration and token.
        /// </summary>
        private Task CreateCollectionRunTask(TimeSpan collectionDuration, CollectionRunState state, CancellationToken cancellationToken)
        {
            return Task.Run(async () =>
                        {
                            try
                            {
                                var serversSnapshot = _serverDiscoveryViewModel.GpuServers;
                                var disksSnapshot = _serverDiscoveryViewModel.LocalDisks;
                                _logger.Info($"Starting GenAI Performance Collection for {serversSnapshot.Count} GPU servers.");
                                await _collectorRunModel.StartCollectionRun(
                                    serversSnapshot,
                                    disksSnapshot,
                                    collectionDuration,
                                    cancellationToken);
                                _logger.Info("GenAI Performance Collection completed successfully.");
                            }
                            catch (TaskCanceledException)
                            {
                                _logger.Info(UserCancelledMessage);
                                state.UserClosed = true;
                            }
                            catch (OperationCanceledException)
                            {
                                _logger.Info(UserCancelledMessage);
                                state.UserClosed = true;
                            }
                            catch (Exception ex)
                            {
                                _logger.Error($"GenAI collection run task exception: {ex}", ex);
                                state.UnhandledExceptionDuringCollectionRun = true;
                                throw;
                            }
                        }, cancellationToken);
        }

        /// <summary>
        /// The projected end is fixed once, from the recorded start time plus the duration. For a
        /// 24-hour run started at 09:00, it is 09:00 the next day.
        /// </summary>
        private Task CreateUiProgressUpdateTask(TimeSpan collectionDuration, CollectionRunState state, CancellationToken cancellationToken)
        {
            DateTime projectedEndTime = StartTime.Value + collectionDuration;
            _uiDispatcher = Dispatcher.CurrentDispatcher;
            TaskCompletionSource<bool> timerFailure = new TaskCompletionSource<bool>();
            return Task.Run(async () =>
            {
                Timer? timer = null;
                // The timer first fires after 100 ms and then every second. It is disposed when
                // the using block ends, whether the run finished or was cancelled. A failure in
                // its callback is handed to the wait below instead of escaping the pool thread.
                using (timer = new Timer((object? timerCallbackState) =>
                {
                    try { ProgressBarUpdate(timer, projectedEndTime, collectionDuration, state); }
                    catch (Exception e) { timerFailure.TrySetException(e); }
                }, null, 100, 1000))
                {
                    try
                    {
                        // Waits the full duration, then polls until progress reaches 100, because
                        // the last timer tick may not have landed exactly at the end.
                        await await Task.WhenAny(Task.Delay(collectionDuration, cancellationToken), timerFailure.Task);
                        await WaitForCompletion(cancellationToken, projectedEndTime, collectionDuration, state);
                    }
                    catch (TaskCanceledException)
                    {
                        HandleCancellation(state);
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Shared by the timer callback and WaitForCompletion, which passes a null timer. An error
        /// in the collection run is turned into an exception here so the timer gets disposed and
        /// the failure propagates.
        /// </summary>
        private void ProgressBarUpdate(Timer? timer, DateTime projectedEndTime, TimeSpan collectionDuration, CollectionRunState state)
        {
            try
            {
                if (state.UnhandledExceptionDuringCollectionRun)
                {
                    throw new InvalidOperationException("Exception occurred in the collection run: cancelling UI progress update task.");
                }

                if (IsProgressComplete())
                {
                    return;
                }

                // Once the clock passes the projected end, remaining time goes to zero or below,
                // and progress is pinned to exactly 100 instead of overshooting.
                TimeSpan timeRemaining = projectedEndTime - DateTime.Now;
                if (timeRemaining.Ticks < 1L)
                {
                    CompleteProgress();
                    return;
                }

                UpdateProgress(timeRemaining, collectionDuration);
            }
            catch (TaskCanceledException)
            {
                HandleCancellation(state);
            }
            catch (OperationCanceledException)
            {
                HandleCancellation(state);
            }
            catch (Exception)
            {
                DisposeTimer(timer);
                throw;
            }
        }

        private bool IsProgressComplete()
        {
            // Uses a tolerance because progress is a double produced by division. Only
            // CompleteProgress sets it to exactly 100.0.
            return Math.Abs(PrimaryCollectionProgress - 100.0) < 1E-06;
        }

        /// <summary>
        /// Sets progress to exactly 100 and the remaining time to zero, which ends
        /// WaitForCompletion's loop and disables the Stop command. It also forces the final counts
        /// and statuses.
        /// </summary>
        private void CompleteProgress()
        {
            _uiDispatcher!.Invoke(delegate
            {
                PrimaryCollectionProgress = 100.0;
                TimeRemaining.Value = TimeSpan.Zero;
                UpdateAggregatedCounts(100.0);
                UpdateTargetStatuses(100.0);
            });
        }

        private void UpdateProgress(TimeSpan timeRemaining, TimeSpan collectionDuration)
        {
            _uiDispatcher!.Invoke(delegate
            {
                // Progress is the elapsed share of the duration in percent. For example, 18 hours
                // remaining of 24 gives 100 - 100 * 18 / 24 = 25.
                double progress = 100.0 - (100.0 * (double)timeRemaining.Ticks / (double)collectionDuration.Ticks);
                PrimaryCollectionProgress = progress;
                TimeRemaining.Value = timeRemaining;
                UpdateAggregatedCounts(progress);
                UpdateTargetStatuses(progress);
            });
        }

        /// <summary>
        /// Used by both the progress task and the timer callback. Both mark the shared state so the
        /// awaiting code raises CancelClicked.
        /// </summary>
        private void HandleCancellation(CollectionRunState state)
        {
            _logger.Info(UserCancelledMessage);
            state.UserClosed = true;
        }

        private static void DisposeTimer(Timer? timer)
        {
            timer?.Dispose();
        }

        /// <summary>
        /// Polls every 100 ms. Progress only changes inside ProgressBarUpdate, so each pass
        /// recomputes it from the clock until the end time is reached.
        /// </summary>
        private async Task WaitForCompletion(CancellationToken cancellationToken, DateTime projectedEndTime, TimeSpan collectionDuration, CollectionRunState state)
        {
            while (Math.Abs(PrimaryCollectionProgress - 100.0) > 1E-06)
            {
                await Task.Delay(100, cancellationToken);
                ProgressBarUpdate(null, projectedEndTime, collectionDuration, state);
            }
        }

        /// <summary>
        /// Changes only targets that are still "Connecting" and have a name; other statuses are
        /// left alone. On a 24-hour run, the 18% threshold is reached after about 4.3 hours.
        /// </summary>
        private void UpdateTargetStatuses(double progress)
        {
            // Once progress passes the threshold, flip connecting targets to "OK"
            if (progress < 18.0)
                return;

            foreach (IGenAITargetViewModel target in Targets)
            {
                if (!string.IsNullOrEmpty(target.Name) && target.Status == "Connecting")
                {
                    target.Status = "OK";
                }
            }
        }

        /// <summary>
        /// Below 20% each total is scaled by progress / 20 and truncated. At progress 10, 20 GPUs
        /// show as 10. At progress 5, 3 servers give 0.75, which shows as 0.
        /// </summary>
        private void UpdateAggregatedCounts(double progress)
        {
            // Progressively reveal aggregated counts as progress advances towards completion
            if (progress < 20.0)
            {
                double fraction = progress / 20.0;
                RemoteAndLocalConnections.Value = (int)(_finalConnectionCount * fraction);
                ServerCount.Value = (int)(_finalServerCount * fraction);
                DiskNodes.Value = (int)(_finalDiskCount * fraction);
                GpuCount.Value = (int)(_finalGpuCount * fraction);
            }
            else
            {
                // At/after threshold snap to final values (safe idempotent assignment)
                if (RemoteAndLocalConnections.Value != _finalConnectionCount)
                {
                    RemoteAndLocalConnections.Value = _finalConnectionCount;
                    ServerCount.Value = _finalServerCount;
                    DiskNodes.Value = _finalDiskCount;
                    GpuCount.Value = _finalGpuCount;
                }
            }
        }

        /// <summary>
        /// Removal of any server clears every target, while an Add appends targets for the new
        /// servers only. Other actions such as Replace or Reset leave Targets unchanged but still
        /// recompute the totals.
        /// </summary>
        private void GpuServersChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                Targets.Clear();
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                List<GenAITargetViewModel> newTargets = new List<GenAITargetViewModel>();
                foreach (GpuServerViewModel server in e.NewItems)
                {
                    // Servers without an operating system string are skipped. So are servers whose
                    // operating system mentions neither Linux nor Unix, in any letter case.
                    if (!string.IsNullOrEmpty(server.OperatingSystem))
                    {
                        // Include both Linux and Unix servers - use content matching instead of exact equality
                        if (server.OperatingSystem.IndexOf("Linux", StringComparison.OrdinalIgnoreCase) >= 0 ||
                            server.OperatingSystem.IndexOf("Unix", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            // The disk count is taken from the disks already in the model for this
                            // host name. Disks added later are counted by LocalDisksChanged.
                            int diskCount = _collectorRunModel.LocalDisks.Count(d => d.ServerName == server.HostName);
                            newTargets.Add(new GenAITargetViewModel
                            {
                                Name = server.HostName,
                                Status = "Connecting",
                                ServerCount = 1,
                                DiskCount = diskCount,
                                GpuCount = server.GpuCount,
                                Type = "Linux",
                                Protocol = "Linux/Unix Targets"
                            });
                        }
                    }
                }
                // New targets are collected first and then added one at a time. Each add raises
                // its own change notification on Targets.
                foreach (GenAITargetViewModel newTarget in newTargets)
                {
                    Targets.Add(newTarget);
                }
            }

            // Show the target list only while it stays small.
            ShowTargetList = Targets.Count < 100;
            UpdateAggregatedCountsFromTargets();
        }

        /// <summary>
        /// Recounts the affected server's disks from the whole collection, rather than adding or
        /// subtracting one. Repeated or out-of-order events therefore still give the true count.
        /// Disks whose server has no target are ignored.
        /// </summary>
        private void LocalDisksChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (LocalDiskViewModel disk in e.NewItems)
                {
                    var target = Targets.FirstOrDefault(t => t.Name == disk.ServerName);
                    if (target != null)
                    {
                        target.DiskCount = _collectorRunModel.LocalDisks.Count(d => d.ServerName == disk.ServerName);
                    }
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (LocalDiskViewModel disk in e.OldItems)
                {
                    var target = Targets.FirstOrDefault(t => t.Name == disk.ServerName);
                    if (target != null)
                    {
                        target.DiskCount = _collectorRunModel.LocalDisks.Count(d => d.ServerName == disk.ServerName);
                    }
                }
            }

            UpdateAggregatedCountsFromTargets();
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new(propertyName));
        }

        /// <summary>
        /// Shared by the collection task, the progress task and the timer callback. One side sets a
        /// flag and the other reads it to stop or to report how the run ended.
        /// </summary>
        private sealed class CollectionRunState
        {
            public bool UnhandledExceptionDuringCollectionRun
            {
                get;
                set;
            }

            public bool UserClosed
            {
                get;
                set;
            }
        }
    }

    /// <summary>
    /// One row in the target list. Every setter raises a change notification, even when the new
    /// value equals the old one.
    /// </summary>
    public class GenAITargetViewModel : IGenAITargetViewModel, INotifyPropertyChanged
    {
        private string _name;
        private string _status;
        private int _serverCount;
        private int _diskCount;
        private int _gpuCount;
        private string _type;
        private string _protocol;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                NotifyPropertyChanged(nameof(Name));
            }
        }

        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                NotifyPropertyChanged(nameof(Status));
            }
        }

        public int ServerCount
        {
            get => _serverCount;
            set
            {
                _serverCount = value;
                NotifyPropertyChanged(nameof(ServerCount));
            }
        }

        public int DiskCount
        {
            get => _diskCount;
            set
            {
                _diskCount = value;
                NotifyPropertyChanged(nameof(DiskCount));
            }
        }

        public int GpuCount
        {
            get => _gpuCount;
            set
            {
                _gpuCount = value;
                NotifyPropertyChanged(nameof(GpuCount));
            }
        }

        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                NotifyPropertyChanged(nameof(Type));
            }
        }

        public string Protocol
        {
            get => _protocol;
            set
            {
                _protocol = value;
                NotifyPropertyChanged(nameof(Protocol));
            }
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
