/*
 * Builds the connect screen for a backup appliance on the same certificate-checking base class as
 * the array screen. GetViewModel creates the view model once and caches it in the inherited field.
 * The view model carries Back, Cancel and Next commands plus the focus commands that drive the
 * certificate check. Next runs the connection inside a progress modal, keeping the returned
 * adaptor in a captured local. The completion callback then stores that adaptor and a config-only
 * collection type in shared state and advances the wizard.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.PowerProtect;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using GartaTro.AssetType.PowerProtect.Config;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using System;
using System.Net;
using System.Security;
using System.Threading;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Windows.Collectors.PowerProtect
{
    /// <summary>
    /// Service for spinning up the Power Protect collector.
    /// </summary>
    public sealed class PowerProtectConnectionService : SslConnectionServiceBase<PowerProtectConnectionController, ClusterSelectionViewModel>
    {
        // ---- Dependencies ----
        private readonly PowerProtectConnectionController _controller;
        private readonly IStateManager _stateManager;

        protected override string LogPrefix => "Power Protect";

        /// <summary>
        /// Unlike the port-less template, this one names port 8443 explicitly, so the check does
        /// not use the HTTPS default.
        /// </summary>
        protected override string SslVerificationUrl => "https://{0}:8443/api/";

        private readonly ProgressModalController _progressModalConnectionController;

        protected override string GetAddress() => _viewModel.AddressText;
        protected override bool HasEndpointChanged() => _viewModel.HasEnpointChanged();
        protected override SslVerificationState GetSslVerificationState() => _viewModel.SslVerificationState;
        protected override void SetSslVerificationState(SslVerificationState state) => _viewModel.SslVerificationState = state;

        /// <summary>
        /// Constructor requires:
        /// <param name="stateManager"></param>
        /// <param name="sslVerificationService"></param>
        /// <param name="logger"></param>
        /// </summary>
        public PowerProtectConnectionService(PowerProtectConnectionController controller, IStateManager stateManager, ISslVerificationService sslVerificationService, ITrace logger)
            : base(controller, sslVerificationService, logger)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));
            
            _controller = controller;
            _stateManager = stateManager;
            // GetViewModel builds the instance here. Later calls hit its null check and return
            // this same object.
            _viewModel = GetViewModel();
            _progressModalConnectionController = new ProgressModalController();
        }

        /// <summary>
        /// GetViewModel overridden to set properties and action delegates.
        /// </summary>
        public override ClusterSelectionViewModel GetViewModel()
        {
            // Returning the cached instance keeps the commands that the view is bound to attached
            // to one object.
            if(_viewModel is not null) return _viewModel;
            
            var viewModel = new ClusterSelectionViewModel(true)
            {
                ParagraphOne = GetString(StringIndex.PowerProtectCollectorParagraphOne),
                AddressLabel = GetString(StringIndex.PowerProtectAddress),
                UsernameLabel = GetString(StringIndex.UsernameLabel),
                Password = new SecureStringField
                {
                    Label = GetString(StringIndex.PasswordLabel),
                    Value = new SecureString()
                },
                IsPerformanceOptionAvailable = false,
                CancelButtonText = GetString(StringIndex.CancelButtonText),
                NextButtonText = GetString(StringIndex.NextButtonText)
            };

            // Back is wired on this screen and reads _controller when clicked.
            viewModel.BackButtonAction = new RelayCommand(x => _controller.GoBack());

            viewModel.CancelButtonAction = new RelayCommand(o =>
            {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None);
            });

            // The first delegate is the can-run check; the second starts the connection.
            viewModel.NextButtonAction = new RelayCommand(
                x => ValidateAuthenticationInputs(viewModel),
                o => ConnectToTargetAndGatherData(viewModel)
            );
            
            viewModel.ServerAddressGotFocusCommand = new RelayCommand(_ =>
            {
                // Saves the address as it was on entry, so HasEnpointChanged can tell whether it
                // was edited.
                viewModel.SaveEndpointBaseline();
            });
            
            // Leaving the address box starts the inherited certificate check asynchronously.
            viewModel.ServerAddressLostFocusCommand = new AsyncCommand(OnServerAddressLostFocus);
            
            return viewModel;
        }

        /// <summary>
        /// The password test goes through NetworkCredential, which turns the SecureString into a
        /// plain string just to check it is not empty. Verification states InProgress and Error
        /// keep Next disabled.
        /// </summary>
        private static bool ValidateAuthenticationInputs(ClusterSelectionViewModel viewModel)
        {
            return !string.IsNullOrEmpty(viewModel.AddressText) &&
                   !string.IsNullOrEmpty(viewModel.UsernameText) &&
                   !string.IsNullOrEmpty(new NetworkCredential(string.Empty, viewModel.Password.Value).Password) &&
                   viewModel.SslVerificationState != SslVerificationState.InProgress &&
                   viewModel.SslVerificationState != SslVerificationState.Error;
        }
        
        /// <summary>
        /// Initializes and populates the initial configuration for the Power Protect collector using the specified view
        /// model.
        /// </summary>
        /// <remarks>This method sets up the connection parameters, collection type, and credentials based
        /// on the input in <paramref name="viewModel"/>. It updates application state with the initialized adaptor and
        /// collection type for use throughout the workflow. Callers should ensure <paramref name="viewModel"/> contains
        /// valid authentication and connection information before invoking this method.</remarks>
        /// <param name="viewModel">The view model containing the host address, username, and password used to configure and authenticate the
        /// collector connection.</param>
        private void ConnectToTargetAndGatherData(ClusterSelectionViewModel viewModel)
        {
            // Options are built from the view model at click time, with the password kept as a
            // SecureString.
            var options = GetConnectionOptions(viewModel);

            var progress = new Progress<IProgressDetails>();
            var cancellationTokenSource = new CancellationTokenSource();
            // Shared between the work delegate, which sets it, and the completion callback, which
            // stores it.
            IAssetAdaptor? result = null;

            _progressModalConnectionController.ShowProgress(options.Host, cancellationTokenSource,
                async (proc) =>
                {
                    // Each click creates a new Progress, so this handler is attached once per
                    // attempt.
                    progress.ProgressChanged += (s, e) => proc.Report(e.ProgressPercentage);

                    // The collector session is cast to IAssetTypeProvider to reach the typed
                    // connection call.
                    result = await ((IAssetTypeProvider)AppRunner.CollectorSession)
                        .MakeAssetConnectionAsync(options, progress, cancellationTokenSource.Token);
                },
                (exception) =>
                {
                    _progressModalConnectionController.ReportError("Error", exception.Message, exception);
                },
                () =>
                {
                    // The adaptor is stored first, then the collection type, and only then does
                    // the wizard move on, so the next step finds both keys.
                    _stateManager.Add(StateKeys.AssetAdaptor, result);
                    _stateManager.Add(StateKeys.CollectionType, CollectionTypes.Config);
                    _controller.GoNext(false);
                });
        }

        /// <summary>
        /// Maps the three typed fields onto the config; nothing else is set here.
        /// </summary>
        private PowerProtectConfig GetConnectionOptions(ClusterSelectionViewModel viewModel)
        {
            return new PowerProtectConfig
            {
                Host = viewModel.AddressText,
                Password = viewModel.Password.Value,
                Username = viewModel.UsernameText
            };
        }
    }
}
