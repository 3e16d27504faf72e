/*
 * Drives one timed performance collection run for the wizard page and keeps the page's bound
 * fields in step with it. The constructor wires handlers to the run model's five server
 * collections, the configuration and the app runner. Those handlers keep the counts, the target
 * list and the guest VM flags current. When the page first becomes visible it starts two tasks
 * that share a CollectionRunState and one cancellation token: the collection itself and a
 * clock-driven progress updater. Once both finish, the run is ended through a modal wait window,
 * and Cancel or Next is raised depending on whether the run was stopped.
 */
using SeltaRio.Controls.Base;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels;
using SeltaRio.SyvoVel.PleaseWait;
using SeltaRio.SyvoVel.Shared;
using SeltaRio.SyvoVel.StopCollectorRun;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using DotNetPLog;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using Server = GartaTro.SyvoVel.DomainObjects.Server;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

namespace SeltaRio.SyvoVel.CollectorRun.Impl
{
    /// <summary>
    /// Holds the page state as Field wrappers and notifying properties. Everything is built in the
    /// constructor, and handlers are attached there and detached in Dispose, so an instance is
    /// meant to be disposed once the page is left.
    /// </summary>
    public class CollectorRunViewModel : ICollectorRunViewModel
    {
        private readonly ISyvoVelConfigModel _syvoVelConfigModel;
        private readonly IMetaConfiguration _metaConfiguration;
        private readonly ICollectorRunModel _collectorRunModel;
        private readonly IStopCollectorRunViewFactory _stopCollectorRunViewFactory;
        private readonly IPleaseWaitModalFactory _pleaseWaitModalFactory;
        private readonly IAppRunner _appRunner;
        private readonly IMouse _mouse;
        private readonly ITrace _logger;
        private readonly IStepProgressHandlerFactory _stepProgressHandlerFactory;
        /// <summary>
        /// Created fresh each time a run starts. It stays null until then, so cancel paths must
        /// check it before use.
        /// </summary>
        private CancellationTokenSource _collectorRunCancellationTokenSource;
        private bool _showTargetList;
        private Field<TimeSpan> _timeRemaining;
        private double _primaryCollectionProgress;
        private string _hint;
        /// <summary>
        /// Set only when the user confirms cancellation from an application exit.
        /// OnViewVisibilityChanged then skips its own end-of-run steps, because the exit handler
        /// has already ended the run.
        /// </summary>
        private bool _applicationExitRequested;
        /// <summary>
        /// Returned by PrepareCollectionRun and passed to both StartCollectionRun and
        /// EndCollectionRun, so both paths that end a run use the same context.
        /// </summary>
        private IPerformanceReportContext _activePerformanceReportContext;
        private bool _displayVmProgressBar;


        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BackClicked;
        public event EventHandler NextClicked;
        public event EventHandler CancelClicked;

        public CollectorRunViewModel(
            ISyvoVelConfigModel syvoVelConfigModel,
            IMetaConfiguration metaConfiguration,
            ICollectorRunModel collectorRunModel,
            IStopCollectorRunViewFactory stopCollectorRunViewFactory,
            IPleaseWaitModalFactory pleaseWaitModalFactory,
            IAppRunner appRunner,
            IMouse mouse,
            ITrace logger,
            IStepProgressHandlerFactory stepProgressHandlerFactory)
        {
            _syvoVelConfigModel = syvoVelConfigModel;
            _metaConfiguration = metaConfiguration;
            _collectorRunModel = collectorRunModel;
            _stopCollectorRunViewFactory = stopCollectorRunViewFactory;
            _pleaseWaitModalFactory = pleaseWaitModalFactory;
            _appRunner = appRunner;
            _mouse = mouse;
            _logger = logger;
            _stepProgressHandlerFactory = stepProgressHandlerFactory;

            // Runs after every dependency is stored, because Initialize subscribes to the model
            // and configuration and reads them straight away.
            Initialize();
        }

        public ObservableCollection<ITargetViewModel> Targets { get; set; }

        public ICommand Stop { get; set; }

        public StringField CollectorRunName { get; set; }

        public SeltaRio.Models.Classes.Field<DateTime> StartTime { get; set; }
        public SeltaRio.Models.Classes.Field<DateTime> ProjectedEndTime { get; set; }
        /// <summary>
        /// Raises PropertyChanged only when the Field instance is replaced. Changes to
        /// TimeRemaining.Value rely on Field's own notification.
        /// </summary>
        public SeltaRio.Models.Classes.Field<TimeSpan> TimeRemaining
        {
            get { return _timeRemaining; }
            set
            {
                _timeRemaining = value;
                NotifyPropertyChanged(nameof(TimeRemaining));
            }
        }
        public SeltaRio.Models.Classes.Field<int> RemoteAndLocalConnections { get; set; }
        public SeltaRio.Models.Classes.Field<int> ServerCount { get; set; }
        public SeltaRio.Models.Classes.Field<int> DiskNodes { get; set; }
        public SeltaRio.Models.Classes.Field<bool> ConnectedToWebService { get; set; }
        public SeltaRio.Models.Classes.Field<int> TargetsOK { get; set; }
        public SeltaRio.Models.Classes.Field<int> TargetsError { get; set; }
        public SeltaRio.Models.Classes.Field<double> GuestVMPerformanceProgress { get; set; }
        public SeltaRio.Models.Classes.Field<bool> IsGuestVMPerfEnabled { get; set; }
        public SeltaRio.Models.Classes.Field<bool> IsToggleVMOn { get; set; }
        public SeltaRio.Models.Classes.Field<long> VMsScanned { get; set; }
        public SeltaRio.Models.Classes.Field<long> TotalVMsWithPerformance { get; set; }
        public SeltaRio.Models.Classes.Field<long> TotalVMs { get; set; }
        public StringField StandardCollection { get; set; }
        public StringField VMPerformanceCollection { get; set; }
        public StringField TimeRemainingProgressBar { get; set; }
        public string VMPerformanceCollection3 { get; set; }
        /// <summary>
        /// Shared by both tasks and the Stop command: 0 means no run has started yet, and 100 marks
        /// the run as finished. Both values are compared with a 0.000001 tolerance.
        /// </summary>
        public double PrimaryCollectionProgress
        {
            get { return _primaryCollectionProgress; }
            set
            {
                _primaryCollectionProgress = value;
                NotifyPropertyChanged(nameof(PrimaryCollectionProgress));
            }
        }

        public bool VmPerf3Toggle { get; set; }
        public bool DisplayVmProgressBar
        {
            get { return _displayVmProgressBar; }
            set
            {
                _displayVmProgressBar = value;
                NotifyPropertyChanged(nameof(DisplayVmProgressBar));
            }
        }


        public bool ShowTargetList
        {
            get { return _showTargetList; }
            set
            {
                _showTargetList = value;
                NotifyPropertyChanged(nameof(ShowTargetList));
            }
        }

        public string TargetCountSelected { get; set; }
        public string StopButtonText { get; set; }
        public string TargetColumnHeader { get; set; }
        public string StatusColumnHeader { get; set; }
        public string ServerCountColumnHeader { get; set; }
        public string DiskNodeCountColumnHeder { get; set; }

        public string Hint
        {
            get { return _hint; }
            set
            {
                _hint = value;
                NotifyPropertyChanged(nameof(Hint));
            }
        }

        /// <summary>
        /// The progress check limits this to the first time the view is shown before any progress
        /// exists, so later visibility changes during or after a run do not start a second run.
        /// </summary>
        public async Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
        {
            if (relatedView.Control.IsVisible &&
                PrimaryCollectionProgress < 0.000001)
            {
                _activePerformanceReportContext = _collectorRunModel.PrepareCollectionRun();
                CollectionRunState state = new CollectionRunState();
                _collectorRunCancellationTokenSource = new CancellationTokenSource();
                CancellationToken cancellationToken = _collectorRunCancellationTokenSource.Token;

                // Each target view model is flattened into one entry per server it holds. The list
                // is materialised here, so servers added to Targets after this point are not part
                // of the run.
                Task collectionRunTask = CreateCollectionRunTask(
                    _activePerformanceReportContext,
                    Targets
                        .SelectMany(CreateCollectionTarget)
                        .ToList(),
                    state,
                    cancellationToken);
                Task uiProgressUpdateTask = CreateUiProgressUpdateTask(
                    state,
                    cancellationToken);
                _logger.Debug("Created collectionRunTask and uiProgressUpdateTask");

                // Waits for both the collection and the clock-based progress loop. The page only
                // moves on after the progress loop sees 100 percent, or after a cancellation or
                // failure.
                await Task.WhenAll(collectionRunTask, uiProgressUpdateTask);

                // The exit handler has already cancelled the run and called EndCollectionRun, so
                // returning here avoids ending the run twice and raising navigation events while
                // the app shuts down.
                if (_applicationExitRequested)
                {
                    //The view will be closed by AppRunner.
                    return;
                }

                if (collectionRunTask.Exception != null)
                {
                    _logger.Error("Collection run task failed", collectionRunTask.Exception);
                    throw collectionRunTask.Exception;
                }

                if (uiProgressUpdateTask.Exception != null)
                {
                    _logger.Error("UI progress update task failed", uiProgressUpdateTask.Exception);
                    throw uiProgressUpdateTask.Exception;
                }

                // Runs for both a finished run and a user-cancelled one; userClosed tells the
                // model which case it is. The choice of event below follows the same flag.
                EndCollectionRun(_activePerformanceReportContext, state.UserClosed);

                if (state.UserClosed)
                {
                    CancelClicked?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    NextClicked?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Detaches every handler wired in Initialize, so the model collections, the configuration
        /// and the app runner no longer call into this instance. It also drops the page's own
        /// subscribers and empties Targets.
        /// </summary>
        public void Dispose()
        {
            BackClicked = null;
            CancelClicked = null;
            NextClicked = null;
            PropertyChanged = null;
            Targets.Clear();
            _collectorRunCancellationTokenSource?.Dispose();

            _collectorRunModel.PhysicalServers.CollectionChanged -= ServersChanged;
            _collectorRunModel.HyperVs.CollectionChanged -= ServersChanged;
            _collectorRunModel.TargetedVirtualMachines.CollectionChanged -= ServersChanged;
            _collectorRunModel.OtherHypervisors.CollectionChanged -= ServersChanged;
            _collectorRunModel.VCenters.CollectionChanged -= ServersChanged;
            _syvoVelConfigModel.Configuration.PropertyChanged -= SyvoVelConfigChanged;
            _appRunner.ApplicationExitRequested -= ApplicationExitRequested;
        }

        /// <summary>
        /// Flags written by the two run tasks and read after they finish. The progress task also
        /// watches UnhandledExceptionDuringCollectionRun so it can stop when the collection task
        /// fails.
        /// </summary>
        private sealed class CollectionRunState
        {
            public bool UnhandledExceptionDuringCollectionRun { get; set; }
            public bool UserClosed { get; set; }
        }

        /// <summary>
        /// InitializeLabels must run first: it creates the Field instances that the following lines
        /// write Values into.
        /// </summary>
        private void Initialize()
        {
            InitializeLabels();

            Targets = new ObservableCollection<ITargetViewModel>();
            ShowTargetList = true;
            ConnectedToWebService.Value = true;
            GuestVMPerformanceProgress = new SeltaRio.Models.Classes.Field<double>();
            // Enabled while progress is below 100. Executing it asks for confirmation and cancels
            // the shared token only on a yes.
            Stop = new RelayCommand(
                canExecute =>
                {
                    return PrimaryCollectionProgress < 100;
                },
                execute =>
                {
                    bool cancelRun = ShowCancelCollectorRunDialog(ExitCodes.COLLECTOR_RUN_CANCELLED);
                    if (cancelRun)
                    {
                        CancelCollectorRun();
                    }
                });
            _appRunner.ApplicationExitRequested += ApplicationExitRequested;
            _syvoVelConfigModel.Configuration.PropertyChanged += SyvoVelConfigChanged;
            _collectorRunModel.PhysicalServers.CollectionChanged += ServersChanged;
            _collectorRunModel.HyperVs.CollectionChanged += ServersChanged;
            _collectorRunModel.TargetedVirtualMachines.CollectionChanged += ServersChanged;
            _collectorRunModel.OtherHypervisors.CollectionChanged += ServersChanged;
            _collectorRunModel.VCenters.CollectionChanged += ServersChanged;
            TargetsOK.Value = 0;
            TargetsError.Value = 0;

            IsGuestVMPerfEnabled = new SeltaRio.Models.Classes.Field<bool> { Value = EvaluateIsGuestVmPerfEnabled() };
            IsToggleVMOn = new SeltaRio.Models.Classes.Field<bool> { Value = true };
            VmPerf3Toggle = true;
            // The int cast truncates, so a selected duration of 10.0 up to just under 11 minutes
            // counts as 10. This first value does not check IsGuestVMPerfEnabled, unlike the value
            // SyvoVelConfigChanged computes later.
            DisplayVmProgressBar = (int)_syvoVelConfigModel.Configuration.Value.CollectionSelectedDuration.TotalMinutes == 10;
        }

        /// <summary>
        /// Acts only when HandlingAllowedBy is non-empty. It marks the event handled and reports
        /// the user's answer back through the args, so the app runner knows whether to go on
        /// exiting.
        /// </summary>
        private void ApplicationExitRequested(ApplicationExitEventHandlerArgs args)
        {
            if (args.HandlingAllowedBy.Count > 0)
            {
                args.IsEventHandled = true;
                args.DidUserConfirmCancellation = ShowCancelCollectorRunDialog(args.ExitCode);
                if (args.DidUserConfirmCancellation)
                {
                    _applicationExitRequested = true;
                    CancelCollectorRun();
                    // Ends the run here rather than leaving it to OnViewVisibilityChanged, which
                    // returns early once _applicationExitRequested is set.
                    EndCollectionRun(_activePerformanceReportContext, userClosed: true);
                }
            }
        }

        /// <summary>
        /// Shows the wait cursor and a modal tied to the model's end-of-run task. The finally block
        /// always restores the previous cursor and, if the modal was created, takes it off the
        /// window stack and closes it, even when EndCollectionRun throws. The exception is logged
        /// and rethrown to the caller.
        /// </summary>
        private void EndCollectionRun(IPerformanceReportContext performanceReportContext, bool userClosed)
        {
            Cursor previousCursor = _mouse.OverrideCursor;
            _mouse.OverrideCursor = Cursors.Wait;
            IPleaseWaitModal pleaseWaitModal = null;
            try
            {
                // DateTime.Now is taken as the end time at the moment the run is ended, not the
                // projected end time.
                Task createUploadPackageTask = _collectorRunModel.EndCollectionRun(performanceReportContext, DateTime.Now, userClosed);
                pleaseWaitModal = _pleaseWaitModalFactory.Get(createUploadPackageTask);
                _appRunner.AddWindowToStack(pleaseWaitModal.Window);
                pleaseWaitModal.ShowDialog();
            }
            catch (Exception e)
            {
                _logger.Error("Error occurred while ending the collector run", e);
                throw;
            }
            finally
            {
                _mouse.OverrideCursor = previousCursor;
                if (pleaseWaitModal != null)
                {
                    _appRunner.RemoveWindowFromStack(pleaseWaitModal.Window);
                    pleaseWaitModal.Close();
                }
            }
        }

        /// <summary>
        /// The dialog is pushed onto the app runner's window stack only while it is shown. A null
        /// dialog result counts as "do not cancel".
        /// </summary>
        private bool ShowCancelCollectorRunDialog(ExitCodes exitCode)
        {
            IStopCollectorRunView stopCollectorRunView = _stopCollectorRunViewFactory.Get(exitCode);
            _appRunner.AddWindowToStack(stopCollectorRunView.Window);
            bool cancelRun = stopCollectorRunView.ShowDialog().GetValueOrDefault();
            _appRunner.RemoveWindowFromStack(stopCollectorRunView.Window);
            stopCollectorRunView.Close();
            return cancelRun;
        }

        /// <summary>
        /// Guarded so a cancel before any run has started, or a second cancel, is a no-op.
        /// </summary>
        private void CancelCollectorRun()
        {
            if (_collectorRunCancellationTokenSource != null &&
                !_collectorRunCancellationTokenSource.IsCancellationRequested)
            {
                _collectorRunCancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Every server tuple shares the same targetViewModel in its callback. A target with
        /// several servers therefore shows the status from the latest report by any of its servers,
        /// Error when communicationErrorOccurred is true and Downloaded otherwise. The cast means
        /// only TargetViewModel instances are accepted; Targets is only filled with those in
        /// ServersChanged.
        /// </summary>
        private static List<(Server server, Action<bool> communicationErrorOccurredAction)> CreateCollectionTarget(ITargetViewModel targetViewModel)
        {
            return ((TargetViewModel)targetViewModel).TargetServers
                .Select(
                    targetServer => (
                        targetServer,
                        communicationErrorOccurredAction: (Action<bool>)(communicationErrorOccurred =>
                        {
                            TargetStatus oldStatus = targetViewModel.Status;
                            TargetStatus newStatus = communicationErrorOccurred ? TargetStatus.Error : TargetStatus.Downloaded;
                            if (oldStatus != newStatus)
                            {
                                //NotifyPropertyChanged gets triggered only if the targetViewModel.Status value changes.
                                targetViewModel.Status = newStatus;
                            }
                        })))
                .ToList();
        }

        /// <summary>
        /// Runs for any change in any of the five server collections and recomputes every count
        /// from the full collections rather than from the change. Only Reset and Add then change
        /// Targets.
        /// </summary>
        private void ServersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //Remote and local connections isn't actually connections anymore.
            int serverCount = _collectorRunModel.PhysicalServers.Count +
                _collectorRunModel.HyperVs.Count +
                _collectorRunModel.OtherHypervisors.Count +
                _collectorRunModel.TargetedVirtualMachines.Count;
            //Previously in the desktop collector, IVClientModel.URLs.Count was used to get the number
            //of vCenters. IVClientModel.URLs is a string[] that is populated with the value of
            //IVClientModel.ConnectionString, separated by ';'.
            //The discovery profile Endpoint value is now equal to IVClientModel.ConnectionString
            //instead of Target.UserEnteredName, so I'm matching the UI from the desktop collector with the code below.
            int vCenterCount = _collectorRunModel
                .VCenters
                .Where(vCenter =>
                    vCenter.ServerAttributes != null &&
                    vCenter.ServerAttributes.ContainsKey("DiscoveryEndpoint"))
                .Select(vcenter => vcenter.ServerAttributes["DiscoveryEndpoint"])
                .Distinct()
                .Count();
            // vCenterCount counts distinct DiscoveryEndpoint values. For example, three vCenter
            // entries where two share one endpoint give 2, so with 5 other servers this shows 7.
            // ServerCount below adds all 3 entries instead, giving 8.
            RemoteAndLocalConnections.Value = serverCount + vCenterCount;
            ServerCount.Value = serverCount + _collectorRunModel.VCenters.Count;
            // Each server contributes its own disks, and Hyper-V and vCenter entries also add
            // their cluster's shared disks. A Hyper-V host with 2 disks in a cluster with 3 shared
            // disks adds 5. Shared disks are counted once per host, not once per cluster.
            int diskNodes =
                _collectorRunModel.PhysicalServers.Sum(server => server.Disks.Count()) +
                _collectorRunModel.HyperVs.Sum(server => server.Disks.Count() + (server.Cluster?.SharedDisks?.Count() ?? 0)) +
                _collectorRunModel.OtherHypervisors.Sum(server => server.Disks.Count()) +
                _collectorRunModel.TargetedVirtualMachines.Sum(server => server.Disks.Count()) +
                _collectorRunModel.VCenters.Sum(server => server.Disks.Count() + (server.Cluster?.SharedDisks?.Count() ?? 0));
            DiskNodes.Value = diskNodes;

            IsGuestVMPerfEnabled.Value = EvaluateIsGuestVmPerfEnabled();
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Targets.Clear();
            }
            // Servers carrying a DiscoveryEndpoint that matches the Name of a target already in
            // Targets are merged into that target. All others become new targets, which are
            // appended and sorted by name in one call.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                List<TargetViewModel> targets = new List<TargetViewModel>();
                foreach (Server server in e.NewItems)
                {
                    ITargetViewModel target = null;
                    if (server.ServerAttributes != null &&
                        server.ServerAttributes.TryGetValue("DiscoveryEndpoint", out string discoveryEndpoint))
                    {
                        //A vCenter created more than one target view model. Here we add its guest VMs to the original target view model.
                        target = Targets.FirstOrDefault(existingTarget => existingTarget.Name == discoveryEndpoint);
                    }
                    if (target != null)
                    {
                        ((TargetViewModel)target).AppendTargetServer(server);
                    }
                    else
                    {
                        targets.Add(new TargetViewModel(server));
                    }
                }
                Targets.AppendAndSort(targets, viewModel => viewModel.Name);
            }
            // The list is shown only below 100 targets: 99 targets show the list, 100 hide it.
            ShowTargetList = Targets.Count < 100;

            // totalVms sums guest VM counts over all vCenters. The second sum only includes
            // vCenters whose CaptureGuestVmPerformance attribute parses as true. For example,
            // vCenters with 40 and 60 VMs where only the first is flagged give 100 and 40.
            int totalVms = _collectorRunModel
                .VCenters
                .Sum(v => v.GuestVirtualMachinesCount);

            int totalVmsWithPerformance = _collectorRunModel
                .VCenters
                .Where(v =>
                {
                    return v.ServerAttributes != null && v.ServerAttributes.TryGetValue("CaptureGuestVmPerformance", out string value)
                        && bool.TryParse(value, out var parsed) && parsed;
                })
                .Sum(v => v.GuestVirtualMachinesCount);

            TotalVMs.Value = totalVms;
            TotalVMsWithPerformance.Value = totalVmsWithPerformance;

            _logger.Debug($"ServersChanged: TotalVMs={totalVms}, TotalVMsWithPerformance={totalVmsWithPerformance}");
        }

        /// <summary>
        /// Rebuilds the displayed settings from the whole configuration on any property change,
        /// whatever property changed.
        /// </summary>
        private void SyvoVelConfigChanged(object sender, PropertyChangedEventArgs e)
        {
            SyvoVelConfig config = _syvoVelConfigModel.Configuration.Value;
            CollectorRunName.Value = config.CollectionRunName ?? string.Empty;
            // The projected end and the remaining time are reset only when the start time actually
            // changes. Right after a change, TimeRemaining equals the selected duration: with a 2
            // hour duration the end is start plus 2 hours and 2 hours remain.
            if (StartTime.Value != config.StartTime)
            {
                StartTime.Value = config.StartTime;
                ProjectedEndTime.Value = StartTime.Value + config.CollectionSelectedDuration;
                TimeRemaining.Value = ProjectedEndTime.Value - StartTime.Value;
            }
            // Shows live upload as connected only for UploadNow with no live upload connection
            // error.
            ConnectedToWebService.Value = config.UploadOption == CollectorRunOutputOptions.UploadNow && !config.LiveUploadConnectionInError;

            IsGuestVMPerfEnabled.Value = EvaluateIsGuestVmPerfEnabled(); // this is where the final answer is delcared so do this first for DisplayVmProgressBar

            DisplayVmProgressBar = IsGuestVMPerfEnabled.Value &&
                                    (int)_syvoVelConfigModel.Configuration.Value.CollectionSelectedDuration.TotalMinutes == 10;

            // The live upload hint is shown only for UploadNow; any other option clears it. Both
            // paths write only when the text differs, which avoids needless change notifications.
            if (config.UploadOption == CollectorRunOutputOptions.UploadNow)
            {
                SetLiveUploadHint();
            }
            else
            {
                if (Hint != string.Empty)
                {
                    Hint = string.Empty;
                }
            }
        }

        /// <summary>
        /// False in InventoryMode. Otherwise it needs at least one vCenter with guest VMs whose
        /// CaptureGuestVmPerformance attribute parses as true; bool.TryParse accepts "True" or
        /// "true" but not "yes" or "1".
        /// </summary>
        private bool EvaluateIsGuestVmPerfEnabled()
        {
            bool vmPerfEnabled = _syvoVelConfigModel.Configuration.Value.UploadOption != CollectorRunOutputOptions.InventoryMode &&
                _collectorRunModel.VCenters.Any(v =>
                    v.GuestVirtualMachinesCount > 0 &&
                    v.ServerAttributes != null &&
                    v.ServerAttributes.TryGetValue("CaptureGuestVmPerformance", out string value) &&
                    bool.TryParse(value, out var parsed) && parsed);
            _logger.Debug($"EvaluateIsGuestVmPerfEnabled: {vmPerfEnabled} (UploadOption={_syvoVelConfigModel.Configuration.Value.UploadOption}, VCenters={_collectorRunModel.VCenters.Count})");
            return vmPerfEnabled;
        }

        /// <summary>
        /// Creates every Field with its localised label. These instances must exist before anything
        /// writes their Value.
        /// </summary>
        private void InitializeLabels()
        {
            CollectorRunName = new StringField { Label = Strings.GetString(Strings.StringIndex.RUN_NAME) };
            StartTime = new Field<DateTime> { Label = Strings.GetString(Strings.StringIndex.COLLECTOR_RUN_START_TIME) };
            ProjectedEndTime = new Field<DateTime> { Label = Strings.GetString(Strings.StringIndex.END_TIME) };
            TimeRemaining = new Field<TimeSpan> { Label = Strings.GetString(Strings.StringIndex.TIME_REMAINING) };
            RemoteAndLocalConnections = new Field<int> { Label = Strings.GetString(Strings.StringIndex.COUNT_REMOTE_LOCAL_CONNECTIONS) };
            ServerCount = new Field<int> { Label = Strings.GetString(Strings.StringIndex.COUNT_SERVER_DURING_RUN) };
            DiskNodes = new Field<int> { Label = Strings.GetString(Strings.StringIndex.DISK_NODES) };
            ConnectedToWebService = new Field<bool> { Label = Strings.GetString(Strings.StringIndex.LIVE_UPLOAD) };
            TargetsOK = new Field<int> { Label = Strings.GetString(Strings.StringIndex.COUNT_TARGETS_OK) };
            TargetsError = new Field<int> { Label = Strings.GetString(Strings.StringIndex.COUNT_TARGETS_ERROR) };
            TargetColumnHeader = Strings.GetString(Strings.StringIndex.TARGET_COLUMN_HEADER);
            StatusColumnHeader = Strings.GetString(Strings.StringIndex.STATUS_COLUMN_HEADER);
            ServerCountColumnHeader = Strings.GetString(Strings.StringIndex.SERVER_COUNT_COLUMN_HEADER);
            DiskNodeCountColumnHeder = Strings.GetString(Strings.StringIndex.DISK_NODE_COUNT_COLUMN_HEADER);
            TotalVMs = new Field<long> { Label = Strings.GetString(Strings.StringIndex.VM_PERFORMANCE_2_TOTAL_VMS) };
            TotalVMsWithPerformance = new Field<long> { Label = Strings.GetString(Strings.StringIndex.VM_PERFORMANCE_1_TOTAL_VMS) };
            // The completed-VMs label is formatted once with 0 here; nothing in this class formats
            // it again.
            VMsScanned = new Field<long> { Label = string.Format(Strings.GetString(Strings.StringIndex.VM_PERFORMANCE_1_COMPLETED_VMS), 0) };
            StandardCollection = new StringField { Label = Strings.GetString(Strings.StringIndex.STANDARD_COLLECTION) };
            VMPerformanceCollection = new StringField { Label = Strings.GetString(Strings.StringIndex.VM_PERF_1_COLLECTION) };
            TimeRemainingProgressBar = new StringField { Label = Strings.GetString(Strings.StringIndex.TIME_REMAINING) };  //For vm perf
            StopButtonText = Strings.GetString(Strings.StringIndex.BUTTON_TEXT_STOP);
            TargetCountSelected = Strings.GetString(Strings.StringIndex.COUNT_SERVERS_SELECTED);  //Count targets selected
            VMPerformanceCollection3 = Strings.GetString(Strings.StringIndex.VM_PERFORMANCE_3_COLLECTION);  //For vm perf 3
            SetLiveUploadHint();
        }

        private void SetLiveUploadHint()
        {
            // The hint text is formatted with AppUrl from the meta configuration.
            string hint = string.Format(Strings.GetString(Strings.StringIndex.LIVE_UPLOAD_HINT), _metaConfiguration.AppUrl);
            if (Hint != hint)
            {
                Hint = hint;
            }
        }

        /// <summary>
        /// The guest VM progress handler is built only when DisplayVmProgressBar is true; otherwise
        /// null is passed to StartCollectionRun. Cancellation ends the returned task normally with
        /// UserClosed set. Any other exception sets the failure flag, which stops the progress
        /// loop, and then faults the task.
        /// </summary>
        private Task CreateCollectionRunTask(
            IPerformanceReportContext performanceReportContext,
            List<(Server server, Action<bool> communicationErrorOccurredAction)> collectionTargets,
            CollectionRunState state,
            CancellationToken cancellationToken)
        {
            IStepProgressHandler guestVmStepProgressHandler = null;
            if (DisplayVmProgressBar)
            {
                long totalGuestVmsProcessed = 0;

                // Progress<T> captures the synchronization context current at construction and
                // raises ProgressChanged through it.
                Progress<IProgressDetails> guestVmProgress = new Progress<IProgressDetails>();
                guestVmProgress.ProgressChanged += (sender, progressDetails) =>
                {
                    // Each progress report counts as one processed VM; Interlocked keeps the count
                    // right if reports arrive on several threads. For example, the 30th report
                    // with 120 VMs to collect sets the progress to 25 percent. If there are no
                    // such VMs, nothing is updated.
                    long processedCount = Interlocked.Increment(ref totalGuestVmsProcessed);

                    if (TotalVMsWithPerformance.Value > 0)
                    {
                        double totalProgress = ((double)processedCount / TotalVMsWithPerformance.Value) * 100;

                        Dispatcher.CurrentDispatcher.Invoke(() =>
                        {
                            GuestVMPerformanceProgress.Value = totalProgress;
                        });
                    }
                };

                // The handler is given the VM total as an int cast of the long field.
                guestVmStepProgressHandler = _stepProgressHandlerFactory.Get(
                    guestVmProgress,
                    (int)TotalVMsWithPerformance.Value,
                    _logger);

                _logger.Debug($"Guest VM performance tracking enabled: {DisplayVmProgressBar}, " +
                              $"Total VMs: {TotalVMsWithPerformance.Value}");
            }

            // Passing the token to Task.Run means a token already cancelled when Task.Run is
            // called gives a cancelled task without running this body.
            return Task.Run(async () =>
            {
                try
                {
                    _logger.Info($"Starting Performance Collection for {collectionTargets.Count} targets.");
                    await _collectorRunModel.StartCollectionRun(performanceReportContext, collectionTargets, cancellationToken, guestVmStepProgressHandler);
                    _logger.Info("Performance Collection completed successfully.");
                }
                catch (TaskCanceledException)
                {
                    _logger.Info("The user cancelled the collector run");
                    state.UserClosed = true;
                }
                catch (OperationCanceledException)
                {
                    _logger.Info("The user cancelled the collector run");
                    state.UserClosed = true;
                }
                catch (Exception e)
                {
                    _logger.Error($"Collection run task exception: {e}", e);
                    state.UnhandledExceptionDuringCollectionRun = true;
                    throw;
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Progress comes from the wall clock rather than from the collection: it is the elapsed
        /// share of the time up to ProjectedEndTime. A timer refreshes it every second. After the
        /// selected duration the loop keeps polling until progress reaches 100, then the task ends.
        /// </summary>
        private Task CreateUiProgressUpdateTask(
            CollectionRunState state,
            CancellationToken cancellationToken)
        {
            Dispatcher uiDispatcher = Dispatcher.CurrentDispatcher;
            return Task.Run(async () =>
            {
                // Called once the projected end has passed: it pins progress at 100 and the
                // remaining time at zero, which releases the wait loop below.
                void TerminateCollectionDueToException()
                {
                    PrimaryCollectionProgress = 100;
                    TimeRemaining.Value = TimeSpan.Zero;
                }

                TimeSpan collectionDuration = _syvoVelConfigModel.Configuration.Value.CollectionSelectedDuration;
                Timer timer = null;
                TaskCompletionSource<bool> timerFailure = new TaskCompletionSource<bool>();

                void ConsoleUpdateTimerCallback(object timerState)
                {
                    try
                    {
                        // Turns a failed collection into an exception here, so the catch below
                        // disposes the timer and the progress task also faults.
                        if (state.UnhandledExceptionDuringCollectionRun)
                        {
                            throw new Exception("Exception occurred in the collection run: cancelling UI progress update task.");
                        }
                        if (Math.Abs(PrimaryCollectionProgress - 100.0) < 0.000001)
                        {
                            //The application will announce that the run completed when UploadOption = CollectorRunOutputOptions.SaveToPrimeFile
                            //or CollectorRunOutputOptions.DiagnosticsPlusPrimeFile and _applicationExitRequested = false.
                            return;
                        }
                        // ProjectedEndTime comes from the configured start time, not from when
                        // this task began. Once it has passed, even by less than one tick, the run
                        // is treated as complete.
                        TimeSpan timeRemaining = ProjectedEndTime.Value - DateTime.Now;
                        if (timeRemaining.Ticks < 1)
                        {
                            uiDispatcher.Invoke(TerminateCollectionDueToException);
                            return;
                        }
                        uiDispatcher.Invoke(() =>
                        {
                            // For a 10 minute run with 4 minutes left this gives 100 - 100 * 4 /
                            // 10 = 60 percent.
                            PrimaryCollectionProgress = 100d - 100d * timeRemaining.Ticks / collectionDuration.Ticks;
                            TimeRemaining.Value = timeRemaining;
                        });
                    }
                    catch (TaskCanceledException)
                    {
                        _logger.Info("The user cancelled the collector run");
                        state.UserClosed = true;
                    }
                    catch (OperationCanceledException)
                    {
                        _logger.Info("The user cancelled the collector run");
                        state.UserClosed = true;
                    }
                    catch (Exception e)
                    {
                        // The timer callback passes the timer in as timerState and the polling
                        // loop passes null, so only a timer-driven failure disposes the timer
                        // here. A timer-driven failure is handed to the wait below; the polling
                        // loop rethrows.
                        if (timerState is Timer callbackTimer)
                        {
                            callbackTimer.Dispose();
                            timerFailure.TrySetException(e);
                            return;
                        }
                        throw;
                    }
                }

                // The timer first fires after 100 ms and then every 1000 ms. The lambda reads the
                // timer variable when it fires, after the assignment, and the using block disposes
                // the timer when the wait ends.
                using (timer = new Timer(_ => ConsoleUpdateTimerCallback(timer), null, 100, 1000))
                {
                    try
                    {
                        // Waiting the full duration first, then calling the callback directly
                        // every 100 ms, ends the task soon after progress reaches 100 without
                        // waiting for the next timer tick. Only cancellation is caught here; an
                        // exception from the callback faults the task.
                        await await Task.WhenAny(Task.Delay(collectionDuration, cancellationToken), timerFailure.Task);
                        //Wait for the ConsoleUpdateTimerCallback to receive a 100% progress response, or allow a timeout or exception.
                        while (Math.Abs(PrimaryCollectionProgress - 100.0) > 0.000001)
                        {
                            await Task.Delay(100, cancellationToken);
                            ConsoleUpdateTimerCallback(null);
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        _logger.Info("The user cancelled the collector run");
                        state.UserClosed = true;
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// CallerMemberName fills in the name of the calling property when no name is passed; the
        /// setters here pass nameof explicitly.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
