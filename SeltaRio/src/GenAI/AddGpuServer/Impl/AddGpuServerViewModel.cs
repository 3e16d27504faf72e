/*
 * Drives the add-GPU-server dialog. The user enters an address, and the connect command then
 * checks the exporter endpoint, asks for SSH login details in a nested modal, and has the
 * discovery model discover and save the server. The results are exposed as AddedGpuServer and
 * AddedLocalDisks, and the outcome reaches the owning modal through YesClicked or CancelClicked.
 * InProgress, Progress and Status raise PropertyChanged so bound controls follow each step, and
 * they are reset when an attempt ends, whether it succeeded or failed.
 */
using DotNetPLog;
using SeltaRio.Common.SshLoginCredentials;
using SeltaRio.GenAI.ServerDiscovery;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.SyvoVel.RemoteServerConnection;
using SeltaRio.SyvoVel.RemoteServerConnection.Impl;
using SeltaRio.SyvoVel.Shared;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.GenAI.DomainObjects.Exceptions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.GenAI.AddGpuServer.Impl
{
	public class AddGpuServerViewModel : IAddGpuServerViewModel
	{
		private readonly IAppRunner _appRunner;
		private readonly ISshLoginCredentialsModalFactory _sshLoginCredentialsModalFactory;
		private bool _inProgress;
		private int _progress;
		private string _status;
		private TargetProtocol _communicationProtocol;
		private SslVerificationState _sslVerificationState;
        private readonly IServerDiscoveryModel _serverDiscoveryModel;
		private readonly ITrace _logger;
		private System.Threading.CancellationTokenSource _connectCts;

		/// <summary>
		/// Created lazily by ProgressDetails and kept for the life of the view model, so its
		/// ProgressChanged handler is attached only once.
		/// </summary>
		private Progress<IProgressDetails> _progressDetails;

        public AddGpuServerViewModel(
            IServerDiscoveryModel serverDiscoveryModel,
            ISshLoginCredentialsModalFactory sshLoginCredentialsModalFactory,
            IAppRunner appRunner,
            ITrace logger)
		{
			_serverDiscoveryModel = serverDiscoveryModel ?? throw new ArgumentNullException(nameof(serverDiscoveryModel));
			_sshLoginCredentialsModalFactory = sshLoginCredentialsModalFactory ?? throw new ArgumentNullException(nameof(sshLoginCredentialsModalFactory));
			_appRunner = appRunner ?? throw new ArgumentNullException(nameof(appRunner));
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));

			// Runs last, so labels, protocols and commands all exist before any view binds to this
			// object.
			Initialize();
		}
		public event EventHandler YesClicked;
		public event EventHandler NoClicked;
		public event EventHandler CancelClicked;
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged ;
		public ICommand SelectProtocol { get; set; }
		public ICommand ConnectToServer { get; set; }
		public ICommand Cancel { get; set; }
		public ObservableCollection<IProtocolViewModel> Protocols { get; set; }
		/// <summary>
		/// Recomputed on every read from the IsSelected flags; with the single SSH entry from
		/// InitializeProtocols selected at start, it returns that entry.
		/// </summary>
		public IProtocolViewModel SelectedProtocol => Protocols.FirstOrDefault(protocol => protocol.IsSelected);
		public StringField Address { get; set; }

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

		public int Progress {
			get {
				return _progress;
			}
			set {
				_progress = value;
				NotifyPropertyChanged();
			}
		}

		public string Title { get; set; }
		public string ProtocolSelectionLabel { get; set; }
		public string ConnectButtonText { get; set; }
		public string CancelButtonText { get; set; }
		public string NoteText { get; set; }

		public TargetProtocol CommunicationProtocol 
		{ 
			get 
			{ 
				return _communicationProtocol; 
			} 

			set 
			{ 
				_communicationProtocol = value; 
				NotifyPropertyChanged();
			} 
		}

		public SslVerificationState SslVerificationState 
		{ 
			get 
			{ 
				return _sslVerificationState; 
			} 

			set 
			{ 
				_sslVerificationState = value; 
				NotifyPropertyChanged();
			} 
		}

		public GpuServerViewModel AddedGpuServer { get; set; }

		public LocalDiskViewModel[] AddedLocalDisks { get; set; }

		/// <summary>
		/// Drops every subscriber to the four events, so the view and owning modal are no longer
		/// referenced through them; later raises reach no one.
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
			InitializeProtocols();

			// The label comes from the first protocol, which is the one selected initially;
			// SelectProtocol relabels the field when another protocol is picked.
			Address = new StringField()
			{
				Label = Protocols.First().AddressTextBoxLabel
			};

			SelectProtocol = new RelayCommand<IProtocolViewModel>(protocol => 
			{ 
				Address.Label = protocol.AddressTextBoxLabel; 
			});

			// Connect is enabled only while the address is non-empty; a whitespace-only address
			// passes here and is rejected later by AddSshServer, which surfaces as the generic
			// error message.
			ConnectToServer = new RelayCommand(onConnectToServerCanExecute => !string.IsNullOrEmpty(Address.Value), onConnectToServerExecute => OnConnectToServer());

            
            Cancel = new RelayCommand(onCancelExecute => 
            {
                _connectCts?.Cancel();
                CancelClicked?.Invoke(this, EventArgs.Empty);
            });

            InProgress = false;
			Progress = 0;
			Status = string.Empty;
		}

		/// <summary>
		/// Handed to AddSshServer as the discovery progress sink; its handler copies the percentage
		/// and message onto the bound Progress and Status properties. Progress&lt;T&gt; runs that
		/// handler on the synchronization context captured when it is constructed, which is the
		/// first read inside OnConnectToServer.
		/// </summary>
		public Progress<IProgressDetails> ProgressDetails
		{
			get
			{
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

		private void InitializeProtocols()
		{
			Protocols = new ObservableCollection<IProtocolViewModel>
			{
				new ProtocolViewModel()
				{
					TabIndex = 0,
					TargetProtocol = TargetProtocol.Ssh,
					RadioButtonLabel = "Connect to a Supported Linux/Unix server using SSH.",
					AddressTextBoxLabel = Strings.GetString(Strings.StringIndex.ADDRESS_COLUMN),
					IsSelected = true
				}
			};
		}

		private void InitializeLabels()
		{
			// Runs ahead of every Strings.GetString lookup below, and InitializeLabels runs before
			// InitializeProtocols, which also reads its label from Strings.
			Strings.Initialize();

			Title = "Add Gpu Server";
			ProtocolSelectionLabel = Strings.GetString(Strings.StringIndex.PROTOCOL_COLUMN);
			NoteText = "Note: SSH collection currently supports username/password authentication only. SSH key-based authentication (including RSA keys) and other authentication methods are not supported at this time.";
			CancelButtonText = Strings.GetString(Strings.StringIndex.CANCEL_BUTTON);
			ConnectButtonText = Strings.GetString(Strings.StringIndex.CONNECT_BUTTON);
		}

		/// <summary>
		/// This is async void because it is started from a command; every exception after the
		/// protocol check is caught below, and the finally block restores the idle state.
		/// </summary>
		private async void OnConnectToServer()
		{
			CommunicationProtocol = SelectedProtocol.TargetProtocol;

			// Any other protocol skips discovery and reports success at once, leaving
			// AddedGpuServer and AddedLocalDisks unset.
			if (CommunicationProtocol != TargetProtocol.Ssh)
			{
				YesClicked?.Invoke(this, EventArgs.Empty);
				return;
			}

			using (var cts = new System.Threading.CancellationTokenSource())
			{
				_connectCts = cts;
				// This local sink serves only the exporter check; discovery later reports through
				// ProgressDetails, and both write the same Status and Progress properties.
				var progress = new Progress<IProgressDetails>(details =>
				{
					Status = details.Message;
					Progress = (int)details.ProgressPercentage;
				});
				InProgress = true;
				try
				{
                    // Exporter reachability is checked before credentials are requested, and the
                    // resulting state is passed on to the login modal.
                    SslVerificationState = await _serverDiscoveryModel.VerifySslCertificateAsync(Address.Value, cts.Token, progress);
					cts.Token.ThrowIfCancellationRequested();

					// With no cached user name, this falls back to the Windows identity; for
					// example, domain CORP and user name admin give CORP\admin. Cached password
					// and su values prefill the dialog.
					var username = _sshLoginCredentialsModalFactory.CachedUsername ?? Environment.UserDomainName + @"\" + Environment.UserName;
                    var sshLoginCredentialsModal = _sshLoginCredentialsModalFactory.Get(Address.Value, username, _sshLoginCredentialsModalFactory.CachedPassword, null, _sshLoginCredentialsModalFactory.CachedSuUsername, _sshLoginCredentialsModalFactory.CachedSuPassword, SslVerificationState);

                    // The login window stays on the app's window stack only while its blocking
                    // ShowDialog runs, and it is closed right afterwards.
                    _appRunner.AddWindowToStack(sshLoginCredentialsModal.Window);
					var result = sshLoginCredentialsModal.ShowDialog();
					_appRunner.RemoveWindowFromStack(sshLoginCredentialsModal.Window);
					sshLoginCredentialsModal.Close();

					// ShowDialog returns a nullable bool, so both false and null count as a
					// cancelled login, and nothing further happens.
					if (result == true)
					{
						var addedServer = await _serverDiscoveryModel.AddSshServer(
							Address.Value,
							sshLoginCredentialsModal.UserName,
							sshLoginCredentialsModal.Password,
							sshLoginCredentialsModal.ElevationMethod,
							sshLoginCredentialsModal.SuUserName,
							sshLoginCredentialsModal.SuPassword,
							cts.Token,
							ProgressDetails);
						cts.Token.ThrowIfCancellationRequested();

						// convert server to view-model
						AddedGpuServer = new GpuServerViewModel
						{
							HostName = addedServer.HostName,
							OperatingSystem = addedServer.OperatingSystem,
							GpuCount = addedServer.GpuCount
                        };

						// The result is null when the discovered server has no disk list; each
						// disk is tagged with the server's host name so rows in the disks grid can
						// be told apart.
						AddedLocalDisks = addedServer.Disks?.Select(
							disk => new LocalDiskViewModel { ServerName = addedServer.HostName, Name = disk.Name, CapacityBytes = disk.CapacityBytes }
							)?.ToArray();

						// leave the modal open, parent will close after reacting to YesClicked
						YesClicked?.Invoke(this, EventArgs.Empty);
					}
                }
				catch (DuplicateServerException ex)
				{
					// This handler precedes the general catch, so a repeated address gets its own
					// message instead of the generic error text.
					_logger.Error("Duplicate server: " + ex.ServerAddress, ex);
					var returnObject = _appRunner.DisplayErrorMessage($"A server with address '{ex.ServerAddress}' already exists.", string.Empty);
					// Choosing Help on the error modal raises CancelClicked so the owner can close
					// the dialog; any other choice leaves it open for another attempt.
					if (returnObject.ReturnType == Utility.Enums.MessageDisplay.ErrorModalReturnType.Help)
					{
						CancelClicked?.Invoke(this, EventArgs.Empty);
					}
				}
				catch (OperationCanceledException) when (cts.IsCancellationRequested)
				{
					// The user cancelled the dialog; nothing further happens.
				}
				catch (Exception ex)
				{
					// Covers validation, discovery and save failures from AddSshServer, which
					// GenAIExceptionMessageBuilder turns into display text.
					var errorMessage = GenAIExceptionMessageBuilder.BuildErrorMessageString(ex);
					_logger.Error("Add GPU server connectivity failure: " + errorMessage, ex);
					var returnObject = _appRunner.DisplayErrorMessage("Error!", errorMessage);
					if (returnObject.ReturnType == Utility.Enums.MessageDisplay.ErrorModalReturnType.Help)
					{
						CancelClicked?.Invoke(this, EventArgs.Empty);
					}
				}
				finally
				{
					// Runs after success, cancel or error, so the dialog always returns to idle
					// with the progress bar at zero and an empty status.
					InProgress = false;
					Progress = 0;
					Status = string.Empty;
					if (_connectCts == cts)
					{
						_connectCts = null;
					}
				}
			}
		}

		/// <summary>
		/// CallerMemberName fills in the calling property's name, so each setter raises
		/// PropertyChanged for itself without passing a string.
		/// </summary>
		private void NotifyPropertyChanged([CallerMemberName] string propertyName = "") {
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
	}
}
