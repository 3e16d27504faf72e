/*
 * Drives the connect-to-server dialog, where the user picks a Windows (WMI), vCenter or SSH
 * target, types an address and presses Connect. For vCenter, OnConnectToServer first checks the
 * server's certificate. It then shows a credentials dialog prefilled from the factory caches,
 * writes what the user entered back into those caches, and calls PerformServerDiscovery, which
 * chooses the SSH, vCenter or WMI add call. Every long call reports through one shared Progress
 * object into the Progress and Status properties. YesClicked, NoClicked and CancelClicked tell the
 * host how the dialog ended.
 */
using DotNetPLog;
using SeltaRio.Common.SshLoginCredentials;
using SeltaRio.Helper;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.SyvoVel.LoginCredentials;
using SeltaRio.SyvoVel.LoginCredentials.Impl;
using SeltaRio.SyvoVel.Shared;
using SeltaRio.SyvoVel.VSphereInfrastructureSelection;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.DomainObjects.Exceptions;
using GartaTro.SyvoVel.DomainObjects.VCenter;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using IServerDiscoveryModel = SeltaRio.SyvoVel.ServerDiscovery.IServerDiscoveryModel;

namespace SeltaRio.SyvoVel.RemoteServerConnection.Impl
{
    public class RemoteServerConnectionViewModel : IRemoteServerConnectionViewModel, SeltaRio.Controllers.Modals.Interfaces.IConnectionViewModelModal
    {
        private readonly ISyvoVelConfigModel _configurationModel;

        private readonly ILoginCredentialsModalFactory _loginCredentialsModalFactory;

        private readonly ISshLoginCredentialsModalFactory _sshLoginCredentialsModalFactory;

        private readonly IAppRunner _appRunner;

        private readonly IServerDiscoveryModel _serverDiscoveryModel;

        private readonly IMessageDialog _messageDialog;

        private readonly ITrace _logger;

        private readonly IVSphereInfrastructureSelectionModalFactory _vSphereInfrastructureSelectionModalFactory;

        /// <summary>
        /// _inProgress, _progress and _status back the bindable properties of the same names; each
        /// setter raises PropertyChanged with the name supplied by CallerMemberName.
        /// </summary>
        private bool _inProgress;

        private int _progress;

        private string _status;

        /// <summary>
        /// Created on first read of ProgressDetails and then reused by every certificate check and
        /// discovery call for the life of this view model.
        /// </summary>
        private Progress<IProgressDetails> _progressDetails;

        public RemoteServerConnectionViewModel(ISyvoVelConfigModel configurationModel,
            ILoginCredentialsModalFactory loginCredentialsModalFactory,
            ISshLoginCredentialsModalFactory sshLoginCredentialsModalFactory,
            IAppRunner appRunner,
            IServerDiscoveryModel serverDiscoveryModel,
            IVSphereInfrastructureSelectionModalFactory vSphereInfrastructureSelectionModalFactory,
            IMessageDialog messageDialog,
            ITrace logger)
        {
            _configurationModel = configurationModel;

            _loginCredentialsModalFactory = loginCredentialsModalFactory;

            _sshLoginCredentialsModalFactory = sshLoginCredentialsModalFactory;

            _appRunner = appRunner;

            _serverDiscoveryModel = serverDiscoveryModel;

            _messageDialog = messageDialog;

            _logger = logger;

            _vSphereInfrastructureSelectionModalFactory = vSphereInfrastructureSelectionModalFactory;

            Initialize();
        }

        /// <summary>
        /// Used by the older server flow (V1), whose RemoteServerConnectionService fills the
        /// labels, protocols and commands itself.
        /// </summary>
        public RemoteServerConnectionViewModel()
        {
            Address = new StringField();
        }

        public string ConnectingText { get; set; }

        public ICommand SelectProtocol { get; set; }

        public ICommand ConnectToServer { get; set; }

        public ICommand Cancel { get; set; }

        public ObservableCollection<IProtocolViewModel> Protocols { get; set; }

        /// <summary>
        /// Derived from the IsSelected flags rather than stored, so it follows whichever protocol
        /// is currently marked selected, and is null if none is.
        /// </summary>
        public IProtocolViewModel SelectedProtocol => Protocols.FirstOrDefault(protocol => protocol.IsSelected);

        public StringField Address { get; set; }

        public string Title { get; set; }

        public string ProtocolSelectionLabel { get; set; }

        public string ConnectButtonText { get; set; }

        public string CancelButtonText { get; set; }

        public string NoteText { set; get; }

        public bool SyvoVelMode { set; get; }

        public bool InProgress
        {
            get
            {
                return _inProgress;
            }
            set
            {
                _inProgress = value;
                NotifyPropertyChanged();
            }
        }

        public string Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                NotifyPropertyChanged();
            }
        }

        public int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                _progress = value;
                NotifyPropertyChanged();
            }
        }

        public Progress<IProgressDetails> ProgressDetails
        {
            get
            {
                // Progress<T> captures the SynchronizationContext current when it is constructed,
                // so the handler runs on that context. The first read is in OnConnectToServer,
                // which runs from a command on the UI thread, so Progress and Status are updated
                // there.
                if (_progressDetails == null)
                {
                    _progressDetails = new Progress<IProgressDetails>();
                    _progressDetails.ProgressChanged += (sender, args) =>
                    {
                        Progress = (int)args.ProgressPercentage;
                        Status = args.Message;
                    };
                }
                return _progressDetails;
            }
        }

        public event EventHandler YesClicked;

        public event EventHandler NoClicked;

        public event EventHandler CancelClicked;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Clearing the events drops every subscriber, so nothing attached to this view model is
        /// kept reachable through it after the dialog closes.
        /// </summary>
        public void Dispose()
        {
            YesClicked = null;
            NoClicked = null;
            CancelClicked = null;
            PropertyChanged = null;
        }

        private void Initialize()
        {
            InitializeLabels();

            SyvoVelMode = true;
            ProtocolViewOptionExtensionModel vCenterOption = null;
            // The store-credentials checkbox for vCenter exists only outside inventory mode. In
            // inventory mode the vCenter entry gets no option, and HandleVCenterConnection then
            // reads its stored-credentials flag as false.
            if (_configurationModel.Configuration.Value.UploadOption != CollectorRunOutputOptions.InventoryMode)
            {
                vCenterOption = new ProtocolViewOptionExtensionModel()
                {
                    OptionChecked = true,
                    OptionDescription = Strings.GetString(Strings.StringIndex.PD_RemoteServerStoreCredentialsInVault)
                };
            }
            // Windows is always first and starts selected, so the address label and
            // SelectedProtocol both begin on it. The tab indexes stay 0, 1 and 2 even when the
            // vCenter entry is left out.
            Protocols = new ObservableCollection<IProtocolViewModel>()
            {
                new ProtocolViewModel()
                {
                    TabIndex = 0,
                    TargetProtocol = TargetProtocol.WindowsManagementInstrumentation,
                    RadioButtonLabel = Strings.GetString(Strings.StringIndex.WindowsServer),
                    AddressTextBoxLabel = Strings.GetString(Strings.StringIndex.WinMgmt),
                    IsSelected = true
                }
            };

            // The vCenter target is offered only while the app runner reports this feature toggle
            // as enabled.
            if (_appRunner.IsFeatureToggleEnabled("02-2026_18263_OP_CPP_MIGRATION_PH2"))
            {
                Protocols.Add(new ProtocolViewModel()
                {
                    TabIndex = 1,
                    TargetProtocol = TargetProtocol.VCenter,
                    RadioButtonLabel = Strings.GetString(Strings.StringIndex.VirtualMachines),
                    AddressTextBoxLabel = Strings.GetString(Strings.StringIndex.VCenter),
                    TargetProtocolOption = vCenterOption
                });
            }

            Protocols.Add(new ProtocolViewModel()
            {
                TabIndex = 2,
                TargetProtocol = TargetProtocol.Ssh,
                RadioButtonLabel = Strings.GetString(Strings.StringIndex.LinuxServer),
                AddressTextBoxLabel = Strings.GetString(Strings.StringIndex.Ssh)
            });

            Address = new StringField()
            {
                Label = Protocols.First().AddressTextBoxLabel,
            };

            // Choosing a protocol only swaps the address label; the typed address is kept as it
            // is.
            SelectProtocol = new RelayCommand<IProtocolViewModel>(protocol =>
            {
                Address.Label = protocol.AddressTextBoxLabel;
            });

            // Connect is enabled only while some address is entered; its form is not checked
            // before OnConnectToServer runs.
            ConnectToServer = new RelayCommand(canExecute => !string.IsNullOrEmpty(Address.Value), execute => { OnConnectToServer(); });

            // Cancel is always enabled when idle. During work it stays enabled only until Progress
            // reaches 90, so at 40 percent it can be clicked and at 90 or more it cannot. While
            // PerformServerDiscovery runs, raising CancelClicked also cancels that run's token.
            Cancel = new RelayCommand(canExecute => !InProgress || Progress < 90, execute => CancelClicked?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// async void because it runs as a command handler and nothing awaits it, so the catch
        /// below is the only place its own failures are logged and shown. Failures inside
        /// PerformServerDiscovery are handled there instead.
        /// </summary>
        private async void OnConnectToServer()
        {
            try
            {
                bool isVCenter = SelectedProtocol.TargetProtocol == TargetProtocol.VCenter;

                _logger.Info($"Starting Server Discovery for {SelectedProtocol.TargetProtocol} target with Server Address: {Address.Value}");

                ILoginCredentialsModal loginCredentialsModal;
                if (SelectedProtocol.TargetProtocol == TargetProtocol.WindowsManagementInstrumentation || isVCenter)
                {
                    bool showSslWarning = false;

                    // Only vCenter gets a certificate check, and it runs before the credentials
                    // dialog so that dialog can carry a warning. Error stops here with a message,
                    // Invalid continues with the warning set, and any other state continues
                    // without it.
                    if (isVCenter)
                    {
                        using (var cancellationTokenSource = new CancellationTokenSource())
                        {
                            // Stays true while the credentials dialog is open and is cleared after
                            // that dialog closes.
                            InProgress = true;
                            var sslState = (await _serverDiscoveryModel.GetSslVerificationResult(CommunicationProtocol.VCenter, Address.Value, cancellationTokenSource.Token, ProgressDetails)).GetSslVerificationState();

                            if (sslState == SslVerificationState.Error)
                            {
                                var targetToAdd = Address.Value;
                                _messageDialog.ShowError($"Failed to connect to the EvteTo vSphere SDK at '{targetToAdd}'.");
                                InProgress = false;
                                return;
                            }
                            showSslWarning = sslState == SslVerificationState.Invalid;
                        }
                    }

                    // A username cached from an earlier accepted entry wins. Otherwise the default
                    // is the logged-on account in the form DOMAIN\name. The cached password may be
                    // null, which leaves the password field empty and OK disabled.
                    var username = _loginCredentialsModalFactory.CachedUsername ?? $"{Environment.UserDomainName}\\{Environment.UserName}";
                    loginCredentialsModal = _loginCredentialsModalFactory.Get(Address.Value, username, _loginCredentialsModalFactory.CachedPassword, showSslWarning);
                }
                else
                {
                    // The SSH path uses its own factory cache, kept apart from the one shared by
                    // Windows and vCenter, with the same DOMAIN\name fallback.
                    var username = _sshLoginCredentialsModalFactory.CachedUsername ?? $"{Environment.UserDomainName}\\{Environment.UserName}";

                    loginCredentialsModal = _sshLoginCredentialsModalFactory.Get(Address.Value, username, _sshLoginCredentialsModalFactory.CachedPassword);
                }

                _logger.Debug("Displaying login credentials dialog.");
                // The window sits on the app runner's stack only while ShowDialog blocks, and it
                // is taken off before Close.
                _appRunner.AddWindowToStack(loginCredentialsModal.Window);
                bool? dialogResult = loginCredentialsModal.ShowDialog();
                _appRunner.RemoveWindowFromStack(loginCredentialsModal.Window);
                loginCredentialsModal.Close();

                // Clears the busy state left by the vCenter certificate check; for Windows and SSH
                // targets it is already false here.
                if (InProgress)
                {
                    InProgress = false;
                    Status = "";
                }

                // Only an explicit OK (true) goes on. Cancel or closing the window gives false or
                // null and ends the flow with nothing cached.
                if (dialogResult == true)
                {
                    ISshLoginCredentialsModal sshLoginCredentialsModal = null;
                    // SSH modals are told apart by type. The non-null sshLoginCredentialsModal set
                    // here is what later sends PerformServerDiscovery down the SSH branch.
                    if (loginCredentialsModal is ISshLoginCredentialsModal)
                    {
                        sshLoginCredentialsModal = loginCredentialsModal as ISshLoginCredentialsModal;
                        _sshLoginCredentialsModalFactory.CachedUsername = sshLoginCredentialsModal.UserName;
                        _sshLoginCredentialsModalFactory.CachedPassword = sshLoginCredentialsModal.Password;
                        _sshLoginCredentialsModalFactory.CachedSudoPassword = sshLoginCredentialsModal.SudoPassword;
                        _sshLoginCredentialsModalFactory.CachedSuUsername = sshLoginCredentialsModal.SuUserName;
                        _sshLoginCredentialsModalFactory.CachedSuPassword = sshLoginCredentialsModal.SuPassword;
                    }
                    else
                    {
                        _loginCredentialsModalFactory.CachedUsername = loginCredentialsModal.UserName;
                        _loginCredentialsModalFactory.CachedPassword = loginCredentialsModal.Password;
                    }

                    _logger.Debug("Performing Server Discovery.");
                    await PerformServerDiscovery(loginCredentialsModal, sshLoginCredentialsModal);
                    _logger.Info("Server Discovery completed successfully.");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception occurred in OnConnectToServer.", ex);
                InProgress = false;

                // The message is built from the exception and the address the user typed.
                var errorMessage = SyvoVelExceptionMessageBuilder.BuildErrorMessageString(ex, Address.Value);
                _messageDialog.ShowError(errorMessage);
            }
        }

        /// <summary>
        /// Each run gets its own token source, linked to the Cancel command through CancelClicked.
        /// On normal return it raises YesClicked, and on cancellation NoClicked. On a duplicate or
        /// any other failure it raises CancelClicked and then shows a message. InProgress is false
        /// afterwards in every case.
        /// </summary>
        private async Task PerformServerDiscovery(ILoginCredentialsModal loginCredentialsModal, ISshLoginCredentialsModal sshLoginCredentialsModal)
        {
            using (var cancellationTokenSource = new CancellationTokenSource())
            {
                EventHandler cancelHandler = (sender, args) =>
                {
                    cancellationTokenSource.Cancel();
                };

                // Subscribed before the work starts, so a Cancel click during discovery cancels
                // the token passed to every call below.
                CancelClicked += cancelHandler;

                try
                {
                    InProgress = true;
                    Status = "Discovery starting...";

                    // An SSH modal takes this branch whatever SelectedProtocol says. Next comes
                    // vCenter, and anything else is treated as a Windows (WMI) target.
                    if (sshLoginCredentialsModal != null)
                    {
                        await _serverDiscoveryModel.AddSshServer(Address.Value, sshLoginCredentialsModal.ElevationMethod, sshLoginCredentialsModal.UserName, sshLoginCredentialsModal.Password, sshLoginCredentialsModal.SudoPassword, sshLoginCredentialsModal.SuUserName, sshLoginCredentialsModal.SuPassword, cancellationTokenSource.Token, ProgressDetails);
                    }
                    else if (SelectedProtocol.TargetProtocol == TargetProtocol.VCenter)
                    {
                        await HandleVCenterConnection(loginCredentialsModal, cancellationTokenSource.Token, ProgressDetails);
                    }
                    else
                    {
                        await _serverDiscoveryModel.AddWmiServer(Address.Value, loginCredentialsModal.UserName, loginCredentialsModal.Password, cancellationTokenSource.Token, ProgressDetails);
                    }

                    InProgress = false;
                    // Asks WPF to re-run CanExecute, so Cancel and Connect reflect the cleared
                    // InProgress without waiting for further input.
                    CommandManager.InvalidateRequerySuggested();
                    YesClicked?.Invoke(this, EventArgs.Empty);
                }
                catch (OperationCanceledException oex)
                {
                    _logger.Error("PerformServerDiscovery Operation is Cancelled.", oex);
                    InProgress = false;
                    CommandManager.InvalidateRequerySuggested();
                    NoClicked?.Invoke(this, EventArgs.Empty);
                }
                catch (DuplicateServerException dex)
                {
                    _logger.Error("The target server already exists.", dex);
                    CancelClicked?.Invoke(this, EventArgs.Empty);

                    var title = "Duplicate Server Detected";
                    var message = $"A server with the name '{dex.ServerAddress}' has already been added to the monitoring list. Ignoring the duplicate entry.";
                    _messageDialog.ShowInfo(title, message);
                }
                catch (Exception ex)
                {
                    _logger.Error("Exception occurred in PerformServerDiscovery.", ex);

                    CancelClicked?.Invoke(this, EventArgs.Empty);
                    var errorMessage = SyvoVelExceptionMessageBuilder.BuildErrorMessageString(ex, Address.Value);
                    _messageDialog.ShowError(errorMessage);
                }
                finally
                {
                    // Unsubscribing here, before the using block disposes the token source, keeps
                    // a later Cancel click from calling Cancel on a disposed source, which would
                    // throw ObjectDisposedException.
                    CancelClicked -= cancelHandler;
                    InProgress = false;
                }
            }
        }

        /// <summary>
        /// An ESXi host address gets an error message, and the method throws
        /// OperationCanceledException without adding anything. Otherwise it loads the
        /// cluster-selection dialog with the entered credentials. Only if the user confirms does
        /// it add the vCenter target with the chosen datacenters, clusters and instance UUID. A
        /// declined selection throws OperationCanceledException, which PerformServerDiscovery
        /// reports through NoClicked.
        /// </summary>
        private async Task HandleVCenterConnection(ILoginCredentialsModal loginCredentialsModal, CancellationToken cancellationToken, IProgress<IProgressDetails> progress)
        {
            if (await _serverDiscoveryModel.IsEsxiServer(Address.Value, cancellationToken))
            {
                _messageDialog.ShowError(new GartaTro.SyvoVel.DomainObjects.Exceptions.EsxiServerNotSupportedException(Address.Value).Message);
                throw new OperationCanceledException();
            }

            // Built asynchronously with the same token and progress, so loading the inventory can
            // be cancelled and shows progress. The try starts after it, so a failed load leaves no
            // window to clean up.
            var clusterSelectionModal = await _vSphereInfrastructureSelectionModalFactory.Get(Address.Value, loginCredentialsModal.UserName, loginCredentialsModal.Password, cancellationToken, progress);
            try
            {
                _appRunner.AddWindowToStack(clusterSelectionModal.Window);
                if (clusterSelectionModal.ShowDialog() == true)
                {
                    var datacenters = clusterSelectionModal.SelectedDatacenters;
                    var clusters = clusterSelectionModal.SelectedClusters;
                    var vCenterInstanceUuid = clusterSelectionModal.VCenterInstanceUuid;
                    // True only when the vCenter option exists and its checkbox is ticked; the
                    // null option of inventory mode gives false.
                    var isCredentialStored = SelectedProtocol.TargetProtocolOption?.OptionChecked == true;
                    await _serverDiscoveryModel.AddVCenterTarget(Address.Value, loginCredentialsModal.UserName, loginCredentialsModal.Password, datacenters, clusters, vCenterInstanceUuid, isCredentialStored, cancellationToken, progress);
                }
                else
                {
                    InProgress = false;
                    CommandManager.InvalidateRequerySuggested();
                    throw new OperationCanceledException();
                }
            }
            finally
            {
                // Runs on confirm, decline and failure alike, so the window always leaves the
                // stack and closes, and its view model is disposed.
                _appRunner.RemoveWindowFromStack(clusterSelectionModal.Window);
                clusterSelectionModal.Close();
                clusterSelectionModal.ViewModel?.Dispose();
            }
        }

        private void InitializeLabels()
        {
            Title = Strings.GetString(Strings.StringIndex.SyvoVelConnect);
            ProtocolSelectionLabel = Strings.GetString(Strings.StringIndex.PD_SelectProtocol);
            NoteText = Strings.GetString(Strings.StringIndex.MD_ConnectServerMessage);
            CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel);
            ConnectButtonText = Strings.GetString(Strings.StringIndex.Connect);
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
