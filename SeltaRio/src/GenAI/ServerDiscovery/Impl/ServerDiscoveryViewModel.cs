/*
 * Backs the server discovery wizard step: it keeps observable lists of GPU servers and their local
 * disks, the capture duration choices, and the commands the view binds to. When the view becomes
 * visible, saved targets are loaded one at a time through LoadRemoteServer. That method may verify
 * the certificate, prompt for credentials, add the server through the model behind a progress
 * window, and offer a retry on failure. Servers can also be added by hand through a modal.
 * Collection changes raise notifications for the derived count and flag properties and requery
 * command availability, so Start Capture becomes available once a server exists. Start Capture
 * writes the chosen duration and start time into the shared configuration and raises NextClicked,
 * while Back clears the model's discovery data first.
 */
using SeltaRio.GenAI.AddGpuServer;
using SeltaRio.GenAI.Config;
using SeltaRio.Common.SshLoginCredentials;
using SeltaRio.SyvoVel.RetryErrorMessage;
using SeltaRio.Controls.Base;
using SeltaRio.Controls.Modals.ProgressBar;
using SeltaRio.SyvoVel.Shared;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels;
using SeltaRio.Utility.CustomObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.Utility.Enums;
using DotNetPLog;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.GenAI.BusinessObjects;
using GartaTro.GenAI.DomainObjects;
using System.Windows;
using static DotNetPLog.Strings;


namespace SeltaRio.GenAI.ServerDiscovery.Impl
{
    public class ServerDiscoveryViewModel
        : IServerDiscoveryViewModel
    {
        #region Events

        public event EventHandler? BackClicked;

        public event EventHandler? NextClicked;

        public event EventHandler? CancelClicked;

        public event PropertyChangedEventHandler? PropertyChanged;

        #endregion Events


        private readonly IGenAIConfigModel _genAIConfigModel;
        private readonly IAddGpuServerModalFactory _addGpuServerModalFactory;
        private readonly ISshLoginCredentialsModalFactory _sshLoginCredentialsModalFactory;
        /// <summary>
        /// Every modal shown in this class is passed to AddWindowToStack before it is shown and to
        /// RemoveWindowFromStack after it returns, always in that order.
        /// </summary>
        private readonly IAppRunner _appRunner;
        private readonly IServerDiscoveryModel _model;
        private readonly ITrace _logger;
        private readonly IMessageDialog _messageDialog;
        private readonly IProgressBarModalFactory _progressBarModalFactory;
        private readonly IRetryErrorMessageFactory _retryErrorMessageModalFactory;

        /// <summary>
        /// Set by Dispose; once true, NotifyPropertyChanged raises nothing.
        /// </summary>
        private bool _isDisposed = false;
        private bool _showListView;
        private bool _showGpuServers;
        private bool _showLocalDisks;
        private TimeSpan _selectedDuration;
        private string _discoveryStatus;
        private int _discoveryProgress;

        public ServerDiscoveryViewModel(
            IGenAIConfigModel genAIConfigModel,
            IAddGpuServerModalFactory addGpuServerModalFactory,
            ISshLoginCredentialsModalFactory sshLoginCredentialsModalFactory,
            IAppRunner appRunner,
            IServerDiscoveryModel model,
            ITrace logger,
            IMessageDialog messageDialog, 
            IProgressBarModalFactory progressBarModalFactory,
            IRetryErrorMessageFactory retryErrorMessageModalFactory)

        {
            _genAIConfigModel = genAIConfigModel ?? throw new ArgumentNullException(nameof(genAIConfigModel));
            _addGpuServerModalFactory = addGpuServerModalFactory ?? throw new ArgumentNullException(nameof(addGpuServerModalFactory));
            _sshLoginCredentialsModalFactory = sshLoginCredentialsModalFactory;
            _appRunner = appRunner ?? throw new ArgumentNullException(nameof(appRunner));
            _model = model ?? throw new ArgumentNullException(nameof(model));
            _logger = logger;
            _messageDialog = messageDialog;
            _progressBarModalFactory = progressBarModalFactory;
            _retryErrorMessageModalFactory = retryErrorMessageModalFactory;

            Initialize();
        }

        // Properties

        public ObservableCollection<GpuServerViewModel> GpuServers { get; set; } = null!;
        public ObservableCollection<LocalDiskViewModel> LocalDisks { get; set; } = null!;
        public ObservableCollection<DropDownOptions> DurationOptions { get; set; } = null!;

        /// <summary>
        /// Defaults to 24 hours in InitializeDurationOptions and is copied into the configuration
        /// only when capture starts.
        /// </summary>
        public TimeSpan SelectedDuration
        {
            get => _selectedDuration;
            set
            {
                _selectedDuration = value;
                NotifyPropertyChanged(nameof(SelectedDuration));
            }
        }


        // Commands

        public ICommand AddGpuServer { get; private set; } = null!;
        public ICommand AddInferencingServer { get; private set; } = null!;
        public ICommand ImportGpuServerList { get; private set; } = null!;
        public ICommand ImportInferencingEngineList { get; private set; } = null!;
        public ICommand StartCapture { get; private set; } = null!;
        public ICommand GoBack { get; private set; } = null!;
        public ICommand GpuServerVisibilityToggle { get; private set; } = null!;
        public ICommand LocalDisksVisibilityToggle { get; private set; } = null!;

        // ViewModel Boolean Indicators
        public bool ShowAddServerLinkMessage => (GpuServers == null || GpuServers.Count == 0);

        public bool ShowListView
        {
            get
            {
                return _showListView;
            }

            set
            {
                _showListView = value;
                NotifyPropertyChanged(nameof(ShowListView));
            }
        }

        public bool ShowGpuServers
        {
            get
            {
                return _showGpuServers;
            }

            set
            {
                _showGpuServers = value;
                NotifyPropertyChanged(nameof(ShowGpuServers));
            }
        }

        public bool ShowLocalDisks
        {
            get
            {
                return _showLocalDisks;
            }

            set
            {
                _showLocalDisks = value;
                NotifyPropertyChanged(nameof(ShowLocalDisks));
            }
        }

        /// <summary>
        /// These are computed from the collections and have no setters, so their change events come
        /// from WireCollectionNotifications whenever a collection changes.
        /// </summary>
        public bool HasGpuServers => GpuServers != null && GpuServers.Count > 0;
        public bool HasLocalDisks => LocalDisks != null && LocalDisks.Count > 0;
        public int GpuServerCount => GpuServers?.Count ?? 0;
        public int DiskCount => LocalDisks?.Count ?? 0;

        // Indicates whether or not any of the GPU Servers are processing.
        public NotifyObject<bool> IsProcessing { get; set; } = null!;

        // ViewModel text
        public string AddGpuServerButtonText { get; set; } = null!;
        public string AddInferencingServerButtonText { get; set; } = null!;
        public string ImportGpuServerListText { get; set; } = null!;
        public string ImportInferencingEngineListText { get; set; } = null!;
        public string StartCaptureButtonText { get; set; } = null!;
        public string BackButtonText { get; set; } = null!;
        public string DurationDropDownLabel { get; set; } = null!;

        public string GpuServersText { get; set; } = null!;
        public string LocalDisksText { get; set; } = null!;


        // GPU Server List Column headers
        public string HostNameColumnHeader { get; set; } = null!;
        public string ServerNameColumnHeader { get; set; } = null!;
        public string NameColumnHeader { get; set; } = null!;
        public string CapacityColumnHeader { get; set; } = null!;
        public string GpuCountColumnHeader { get; set; } = null!;
        public string OperatingSystemColumnHeader { get; set; } = null!;

        public string GpuServerCountLabelText { get; set; } = null!;
        public string DiskCountLabelText { get; set; } = null!;
        public string NoTargetsText { get; set; } = null!;

        public string DiscoveryStatus
        {
            get => _discoveryStatus;
            set
            {
                _discoveryStatus = value;
                NotifyPropertyChanged(nameof(DiscoveryStatus));
            }
        }

        public int DiscoveryProgress
        {
            get => _discoveryProgress;
            set
            {
                _discoveryProgress = value;
                NotifyPropertyChanged(nameof(DiscoveryProgress));
            }
        }

        /// <summary>
        /// Limits the loading of saved targets to once per period of visibility; it is reset when
        /// the view is collapsed.
        /// </summary>
        private bool _loadedSavedSettings;

        /// <summary>
        /// Called on each visibility change of the wizard panel. Collapsing only clears the loaded
        /// flag, so the next time the step is shown the lists are emptied and the saved targets
        /// load again.
        /// </summary>
        public async Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
        {
            if (relatedView.Control.Visibility == Visibility.Collapsed)
            {
                _loadedSavedSettings = false;
                return;
            }

            // Both lists are cleared before loading so that targets reloaded on a later visit are
            // not listed twice.
            GpuServers.Clear();
            LocalDisks.Clear();

            if (!_loadedSavedSettings)
            {
                // The flag is set before any await, so a second visible notification that arrives
                // while loading is still running does not start a second load.
                _loadedSavedSettings = true;
                try
                {
                    var savedSettings = await _model.LoadSavedSettings(CancellationToken.None);
                    if (savedSettings != null && savedSettings.Targets != null)
                    {
                        foreach (var target in savedSettings.Targets)
                        {
                            // Targets load in sequence, and each awaited call may show credential,
                            // progress and retry dialogs before the next target starts. The
                            // elevation method's enum name is lowered, so Su becomes "su", and a
                            // null method stays null through the ?. chain. The false result for a
                            // skipped or cancelled target is ignored here.
                            await LoadRemoteServer(
                                target.Type,
                                target.Address,
                                target.Username,
                                target.Password,
                                target.ElevationMethod?.ToString().ToLower(),
                                target.SuUsername,
                                target.SuPassword
                            );
                        }
                    }
                }
                catch (Exception ex)
                {
                    // AddSshServer failures are handled inside LoadRemoteServer. Other exceptions
                    // end the loop here and leave the remaining targets unloaded, such as those
                    // from loading the settings or from certificate verification.
                    _logger.Error("Exception occurred in OnViewVisibilityChanged while loading the saved settings.", ex);
                    _messageDialog.ShowError("Failed to load saved settings.");
                }
            }
        }

        /// <summary>
        /// Adds one SSH target. It returns false only when the target is skipped for an unsupported
        /// protocol or the user cancels the credential dialog. It returns true otherwise, including
        /// when adding failed and the user declined to retry.
        /// </summary>
        private async Task<bool> LoadRemoteServer(string communicationProtocol, string address, string username, SecureString? password, string? elevationMethod, string suUsername, SecureString? suPassword)
        {
            var loginUsername = username;
            var loginPassword = password;
            var loginElevationMethod = elevationMethod;
            string loginSuUsername = string.Empty;
            SecureString? loginSuPassword = null;
            // Example: elevationMethod "su" equals SshElevationMethod.Su.ToString().ToLower(), so
            // the su username and password are kept. For any other method they stay empty and
            // null.
            if (elevationMethod == SshElevationMethod.Su.ToString().ToLower())
            {
                loginSuUsername = suUsername;
                loginSuPassword = suPassword;
            }

            // The token source lives for this attempt only; a retry creates a fresh one in the
            // recursive call.
            using var cancellationTokenSource = new CancellationTokenSource();

            var progressBar = _progressBarModalFactory.Get();
            progressBar.ViewModel.CancelClicked += (sender, args) => { cancellationTokenSource.Cancel(); ; };
            // A missing password means the user must be asked. The protocol check and certificate
            // verification run only on this path, so targets with a stored password skip both.
            if (password == null)
            {
                if (!string.Equals(communicationProtocol, CommunicationProtocol.Ssh.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    _logger.Warn($"Unsupported communucation protocol {communicationProtocol} for target {address}. Skipping it.");
                    return false;

                }
                // The certificate status is fetched before the dialog opens so the dialog receives
                // it together with the prefilled username and elevation settings.
                var getCertificateStatusTask = _model.VerifySslCertificateAsync(address, cancellationTokenSource.Token, progressBar.ProgressReport);
                var sslVerificationStatus = await getCertificateStatusTask;
                var sshLoginCredentialsModal = _sshLoginCredentialsModalFactory.Get(address, username, password, loginElevationMethod, suUsername: loginSuUsername, loginSuPassword, sslVerificationStatus);
                _appRunner.AddWindowToStack(sshLoginCredentialsModal.Window);
                var dialogResult = sshLoginCredentialsModal.ShowDialog();
                _appRunner.RemoveWindowFromStack(sshLoginCredentialsModal.Window);
                sshLoginCredentialsModal.Close();
                // Only an explicit false result cancels; the target is then skipped and nothing is
                // added.
                if (dialogResult == false)
                {
                    return false;
                }

                // Values entered in the dialog replace the incoming ones for this attempt only;
                // the method parameters themselves stay unchanged.
                loginUsername = sshLoginCredentialsModal.UserName;
                loginPassword = sshLoginCredentialsModal.Password;
                loginElevationMethod = sshLoginCredentialsModal.ElevationMethod;
                var _ = sshLoginCredentialsModal.SudoPassword;
                loginSuUsername = sshLoginCredentialsModal.SuUserName;
                loginSuPassword = sshLoginCredentialsModal.SuPassword;
                    
                // CachedPassword is updated only when the user typed a password, while
                // CachedUsername below is updated on every path.
                _sshLoginCredentialsModalFactory.CachedPassword = loginPassword;
            }
            _sshLoginCredentialsModalFactory.CachedUsername = loginUsername;
            bool showRetryErrorMessage=false;
            string retryErrorMessageText="";
            try
            {
                // While IsProcessing is true, the AddGpuServer command cannot execute.
                IsProcessing.Value = true;
                _appRunner.AddWindowToStack(progressBar.Window);
                progressBar.Show();
                // A null server adds nothing to either list but still leads to a true result.
                var server = await _model.AddSshServer(address, loginUsername, loginPassword, loginElevationMethod, loginSuUsername, loginSuPassword, cancellationTokenSource.Token, progressBar.ProgressReport);
                if (server != null)
                {
                    GpuServers.Add(new GpuServerViewModel
                    {
                        HostName = server.HostName,
                        OperatingSystem = server.OperatingSystem,
                        GpuCount = server.GpuCount,
                    });

                    // Each disk row carries the owning server's host name, so disks from several
                    // servers can be told apart in one list.
                    if (server.Disks != null)
                    {
                        server.Disks?.ForEach(disk =>
                        {
                            LocalDisks.Add(new LocalDiskViewModel
                            {
                                ServerName = server.HostName,
                                Name = disk.Name,
                                CapacityBytes = disk.CapacityBytes
                            });
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is only recorded here. The retry dialog waits until finally has closed
                // the progress window and cleared IsProcessing.
                showRetryErrorMessage = true;
                retryErrorMessageText = ex.Message;
            }
            finally
            {
                _appRunner.RemoveWindowFromStack(progressBar.Window);
                progressBar.Close();
                IsProcessing.Value = false;
            }

            if (showRetryErrorMessage)
            {
                var retryErrorMessageModal = _retryErrorMessageModalFactory.Get(retryErrorMessageText);
                _appRunner.AddWindowToStack(retryErrorMessageModal.Window);
                var retryDialogResult = retryErrorMessageModal.ShowDialog();
                _appRunner.RemoveWindowFromStack(retryErrorMessageModal.Window);
                retryErrorMessageModal.Close();

                // Retry calls this method again with the original arguments, not the values typed
                // in the dialog, so a target without a stored password is prompted again. Each
                // retry adds one level of recursion, and its result becomes this call's result.
                if (retryDialogResult == true)
                {
                    // When the user clicks Retry, all of the logic in this function needs to start over.
                    return await LoadRemoteServer(communicationProtocol, address, username, password, elevationMethod, suUsername, suPassword);
                }
            }

            return true;
        }


        // IViewModel implementation

        public void Dispose()
        {
            // Dropping all handlers stops further events from reaching subscribers. Later property
            // setters still store values but raise nothing, because _isDisposed is checked.
            _isDisposed = true;
            BackClicked = null;
            CancelClicked = null;
            NextClicked = null;
            PropertyChanged = null;
        }

        // Private methods

        private void Initialize()
        {
            // The notification handlers attach to these exact instances, so the collections must
            // be created before WireCollectionNotifications runs. Collections assigned later
            // through the public setters would carry no handlers.
            GpuServers = new ObservableCollection<GpuServerViewModel>();
            LocalDisks = new ObservableCollection<LocalDiskViewModel>();
            // IsProcessing must exist before any command's can-execute is evaluated.
            IsProcessing = new NotifyObject<bool> { Value = false };
            ShowGpuServers = true;
            ShowLocalDisks = true;

            WireCollectionNotifications();
            InitializeDurationOptions();
            InitializeCommands();
            InitializeLabels();
        }

        private void WireCollectionNotifications()
        {
            // Only GpuServers changes requery the commands, and that requery is what enables
            // StartCapture once the first server is added.
            GpuServers.CollectionChanged += (sender, e) =>
            {
                NotifyPropertyChanged(nameof(HasGpuServers));
                NotifyPropertyChanged(nameof(GpuServerCount));
                NotifyPropertyChanged(nameof(ShowAddServerLinkMessage));
                RaiseCanExecuteChanged();
            };

            // Disk changes update only the display properties, because no command depends on the
            // disk list.
            LocalDisks.CollectionChanged += (sender, e) =>
            {
                NotifyPropertyChanged(nameof(HasLocalDisks));
                NotifyPropertyChanged(nameof(DiskCount));
                NotifyPropertyChanged(nameof(ShowAddServerLinkMessage));
            };
        }

        /// <summary>
        /// Builds the options in ascending order: 10 minutes, then 4, 8, 12 and 24 hours, then 2 to
        /// 7 days.
        /// </summary>
        private void InitializeDurationOptions()
        {
            DurationOptions = new ObservableCollection<DropDownOptions>();

            var minuteFormat = Strings.GetString(StringIndex.MinutesPattern);
            DurationOptions.Add(CreateDropDownOption(string.Format(minuteFormat, 10), new TimeSpan(0, 10, 0)));

            var hourlyFormat = Strings.GetString(StringIndex.HourlyPattern);
            foreach (var hourlyOption in new[] { 4, 8, 12, 24 })
            {
                DurationOptions.Add(CreateDropDownOption(string.Format(hourlyFormat, hourlyOption), new TimeSpan(hourlyOption, 0, 0)));
            }

            var dayFormat = Strings.GetString(StringIndex.DaysPattern);
            for (int i = 2; i <= 7; i++)
            {
                // Days are expressed as hours, so for i = 3 this is new TimeSpan(72, 0, 0), which
                // is three days.
                DurationOptions.Add(CreateDropDownOption(string.Format(dayFormat, i), new TimeSpan(i * 24, 0, 0)));
            }

            // The 24 hour default equals one of the hourly options, so the drop-down has a
            // matching entry.
            SelectedDuration = new TimeSpan(24, 0, 0);
        }

        /// <summary>
        /// Every option is enabled and shares the same tooltip text.
        /// </summary>
        private static DropDownOptions CreateDropDownOption(string description, TimeSpan time)
        {
            return new DropDownOptions
            {
                Description = description,
                Time = time,
                IsEnabled = new NotifyObject<bool>() { Value = true },
                ToolTip = Strings.GetString(StringIndex.AggregationIntervalTooltip)
            };
        }



        private void InitializeCommands()
        {
            // AddGpuServer is unavailable while IsProcessing is true.
            AddGpuServer = new RelayCommand(
                canExecute: canExecute => { return !IsProcessing.Value; },
                execute: execute =>
                {
                    OnAddGpuServer();
                });

            AddInferencingServer = new RelayCommand(
                execute: execute =>
                {
                });

            ImportGpuServerList = new RelayCommand(
                execute: execute =>
                {
                });

            ImportInferencingEngineList = new RelayCommand(
                execute: execute =>
                {
                });

            // StartCapture needs at least one GPU server, and its state is refreshed through
            // RaiseCanExecuteChanged.
            StartCapture = new RelayCommand(
                canExecute: canExecute => { return GpuServers != null && GpuServers.Count > 0; }, 
                execute: execute => OnStartCapture());

            GoBack = new AsyncCommand(
                    doWork: async () =>
                    {
                        // Discovery data is cleared and awaited before BackClicked is raised, so
                        // the wizard moves back only after the model has been reset.
                        await _model.ClearDiscoveryData();

                        BackClicked?.Invoke(this, EventArgs.Empty);

                    },
                    done: null
                );

            GpuServerVisibilityToggle = new RelayCommand(
                execute: (execute) =>
                {
                    ShowGpuServers = !ShowGpuServers;
                });

            LocalDisksVisibilityToggle = new RelayCommand(
                execute: (execute) =>
                {
                    ShowLocalDisks = !ShowLocalDisks;
                });
        }

        private void InitializeLabels()
        {
            // Strings.Initialize runs before any of the lookups below.
            Strings.Initialize();

            BackButtonText = Strings.GetString(StringIndex.Back);    
            StartCaptureButtonText = Strings.GetString(StringIndex.ServerDiscoveryStartCapture);
            DurationDropDownLabel = Strings.GetString(StringIndex.ServerDiscoveryDuration);
            HostNameColumnHeader = Strings.GetString(StringIndex.VS_HostName);
            OperatingSystemColumnHeader = Strings.GetString(StringIndex.ServerDiscoveryColumnOs);
            NameColumnHeader = Strings.GetString(StringIndex.StorageDiscoveryColumnName);
            CapacityColumnHeader = Strings.GetString(StringIndex.CommonColumnCapacity);
            ServerNameColumnHeader = Strings.GetString(StringIndex.CommonColumnServerName);

            // Some labels use fixed English text instead of string table lookups.
            AddGpuServerButtonText = "Add GPU Server";
            AddInferencingServerButtonText = "Add Inferencing Server";
            ImportGpuServerListText = "Import GPU Server List";
            ImportInferencingEngineListText = "Import Inferencing Engine List";
            GpuServersText = "GPU Servers";
            LocalDisksText = Strings.GetString(StringIndex.NavigateLocalDisks);
            GpuCountColumnHeader = "GPU Count";
            GpuServerCountLabelText = Strings.GetString(StringIndex.ServerDiscoveryGpuServerCount);
            DiskCountLabelText = Strings.GetString(StringIndex.StorageDiscoveryLocalDiskCount);
            NoTargetsText = Strings.GetString(StringIndex.DiscoveryWizardTargetsNotSelected);
        }

        /// <summary>
        /// Asks WPF's CommandManager to raise RequerySuggested so bound commands re-evaluate
        /// whether they can run. The call is skipped when no Application exists.
        /// </summary>
        private static void RaiseCanExecuteChanged()
        {
            if(Application.Current != null)
            {
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Shows the manual add dialog. Its server and disks are added only when it returns true,
        /// and each of the two is checked for null separately.
        /// </summary>
        private void OnAddGpuServer()
        {
            var addGpuServerModal = _addGpuServerModalFactory.Get();
            _appRunner.AddWindowToStack(addGpuServerModal.Window);
            var dialogResult = addGpuServerModal.ShowDialog();
            _appRunner.RemoveWindowFromStack(addGpuServerModal.Window);
            addGpuServerModal.Close();

            if(dialogResult == true)
            {
                if (addGpuServerModal.AddedGpuServer != null)
                {
                    GpuServers.Add(addGpuServerModal.AddedGpuServer);
                }

                if(addGpuServerModal.AddedLocalDisks!= null)
                {
                    foreach (var disk in addGpuServerModal.AddedLocalDisks)
                    {
                        LocalDisks.Add(disk);
                    }
                }

            }

            // Commands are requeried even when the dialog was cancelled.
            RaiseCanExecuteChanged();
        }

        private void OnStartCapture()
        {
            // The configuration is assigned back through Value after the duration and the local
            // start time are set, and only then is NextClicked raised.
            var config = _genAIConfigModel.Configuration.Value;
            config.CollectionDuration = SelectedDuration;
            config.StartTime = DateTime.Now;
            _genAIConfigModel.Configuration.Value = config;

            NextClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// CallerMemberName fills in the name only when a caller omits it; every call in this class
        /// passes nameof explicitly.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (_isDisposed)
            {
                return;
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
