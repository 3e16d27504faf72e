/*
 * Drives the connection page for a backup-server collector: one ClusterSelectionViewModel with
 * host, port, username and password fields, and Back, Cancel and Next commands. Certificate
 * checking is handed to the base class through the overrides below, and the check URI includes the
 * port. Next is enabled only for a non-empty form, a port from 1024 to 49151, and a certificate
 * state other than InProgress or Error. It then connects inside a progress modal. On completion,
 * the adaptor and a "config" collection type go into the shared IStateManager and the controller
 * moves on; no performance option is offered.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.Networker3;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.Networker3.Config;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Security;
using System.Threading;
using System.Windows;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Helper;
using static DotNetPLog.Strings;
using Collector.UI.Common;

namespace SeltaRio.Services.Windows.Collectors.Networker3
{
    [ExcludeFromCodeCoverage]
    public sealed class Networker3ConnectionService : SslConnectionServiceBase<Networker3ConnectionController, ClusterSelectionViewModel>
    {
        protected override string LogPrefix => "Networker3";

        private readonly Networker3ConnectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalConnectionController;

        /// <summary>
        /// BuildSslVerificationUri fills both placeholders from AddressText and PortText, so the
        /// check hits the REST path on the chosen port rather than the https default.
        /// </summary>
        protected override string SslVerificationUrl => "https://{0}:{1}/nwrestapi/v3/global/";

        protected override string GetAddress()
        {
            return _viewModel.AddressText;
        }

        protected override bool HasEndpointChanged()
        {
            return _viewModel.HasEnpointChanged();
        }

        protected override SslVerificationState GetSslVerificationState()
        {
            return _viewModel.SslVerificationState;
        }

        protected override void SetSslVerificationState(SslVerificationState state)
        {
            _viewModel.SslVerificationState = state;
        }

        /// <summary>
        /// new Uri throws UriFormatException when the formatted string is not a valid absolute URI.
        /// </summary>
        protected override Uri BuildSslVerificationUri()
        {
            var urlStr = string.Format(SslVerificationUrl, _viewModel.AddressText, _viewModel.PortText);
            return new Uri(urlStr);
        }

        public Networker3ConnectionService(Networker3ConnectionController controller, IStateManager stateManager, ISslVerificationService sslVerificationService, ITrace logger) : base(controller, sslVerificationService, logger)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;
            // This builds the view model with the Back, Cancel and Next commands wired to this
            // instance.
            _viewModel = GetViewModel();
            _progressModalConnectionController = new ProgressModalController();
        }

        public override ClusterSelectionViewModel GetViewModel()
        {
            if (_viewModel != null)
                return _viewModel;

            // A feature toggle picks the description text and, through CanGoBack, turns Back off
            // while it is on.
            bool decommissionNetWorker = AppRunner.IsFeatureToggleEnabled("02_2024_53686_DPS_DECOMISSION_NETWORKER");
            string paragraphOne = "Networker API Collection shall be used for all Networker versions starting 19.1 till the latest version. In case of Linux-based Networker, please run the collector from a windows jump box that is network-connected to the Networker Server.";
            // While the toggle is on, a fixed English paragraph replaces the localized
            // description.
            string descriptionWarning = decommissionNetWorker ? paragraphOne : Strings.GetString(StringIndex.NETWORKER3_DESCRIPTION);

            var viewModels = new ClusterSelectionViewModel(doSslVerification: true)
            {
                ParagraphOne = descriptionWarning,
                AddressLabel = Strings.GetString(StringIndex.NETWORKER3_HOST_ADDRESS),
                PortVisibility = Visibility.Visible,
                PortLabel = "Port",
                PortText = "9090",
                UsernameLabel = Strings.GetString(StringIndex.NETWORKER3_USERNAME),
                CancelButtonText = Strings.GetString(StringIndex.NETWORKER3_CANCEL),
                NextButtonText = Strings.GetString(StringIndex.NETWORKER3_CONTINUE),
                IsPerformanceOptionAvailable = false,
                Password = new SecureStringField
                {
                    Label = Strings.GetString(StringIndex.NETWORKER3_PASSWORD),
                    Value = new SecureString()
                },
                CanGoBack = !decommissionNetWorker
            };

            // Back is always wired; CanGoBack above is what is false while the toggle is on.
            viewModels.BackButtonAction = new RelayCommand(x => { _controller.GoBack(); });

            viewModels.CancelButtonAction = new RelayCommand(o =>
            {
                AppRunner.ResetCollectorProcess();
            });

            // The bool from ValidateAuthenticationInputs gates the command, and
            // ConnectToTargetAndGatherData does the work.
            viewModels.NextButtonAction = new RelayCommand(
                _ => ValidateAuthenticationInputs(viewModels),
                _ => { ConnectToTargetAndGatherData(viewModels); });

            viewModels.ServerAddressGotFocusCommand = new RelayCommand(_ =>
            {
                viewModels.SaveEndpointBaseline();
            });

            viewModels.ServerAddressLostFocusCommand = new AsyncCommand(async () =>
            {
                await OnServerAddressLostFocus();
            });

            return viewModels;
        }

        private bool ValidateAuthenticationInputs(ClusterSelectionViewModel viewModel)
        {
            // The port check comes before the password conversion, which throws
            // ArgumentNullException on a null Password.Value.
            return !string.IsNullOrEmpty(viewModel.AddressText) &&  IsPortValid(viewModel.PortText) && !string.IsNullOrEmpty(viewModel.UsernameText) && !string.IsNullOrEmpty(GetPasswordFromSecureString(viewModel.Password.Value)) && viewModel.SslVerificationState != SslVerificationState.InProgress && viewModel.SslVerificationState != SslVerificationState.Error;
        }

        /// <summary>
        /// The result of TryParse needs no check, because a failed parse leaves portNumber at 0,
        /// which fails the range. For example, "9090" passes, while "abc", "80" and "50000" fail.
        /// </summary>
        private static bool IsPortValid(string port)
        {
            int.TryParse(port, out int portNumber);
            return portNumber >= 1024 && portNumber <= 49151;
        }

        private void ConnectToTargetAndGatherData(ClusterSelectionViewModel viewModel)
        {
            var oConfig = GetConnectionOptions(viewModel);
            Progress<double> progress = new Progress<double>();
            CancellationTokenSource tokenSource = new CancellationTokenSource();

            // The work lambda sets this and the completion lambda reads it, storing it as is with
            // no null check.
            IAssetAdaptor adaptor = null;
            _progressModalConnectionController.ShowProgress(oConfig.Host, tokenSource, async proc =>
            {
                progress.ProgressChanged += (s, e) =>
                {
                    proc.Report(e);
                };
                var assetResponse = await AppRunner.CollectorSession.MakeAssetConnection(CollectionType.Networker_3.ToString(), JObject.FromObject(oConfig), progress, tokenSource.Token);
                adaptor = assetResponse;
            }, e =>
            {
                _progressModalConnectionController.ReportError("Error", e.Message, e);
            }, () =>
            {
                // Only "config" is written, matching IsPerformanceOptionAvailable being false, so
                // no Options or duration keys are added.
                _stateManager.Add("AssetAdaptor", adaptor);
                _stateManager.Add("CollectionType", "config");
                // A constant false is passed here, because this page computes no warning.
                _controller.GoNext(false);
            });
        }

        private Networker3Config GetConnectionOptions(ClusterSelectionViewModel viewModel)
        {
            // The port is passed as the raw text that IsPortValid accepted, not as a parsed
            // number.
            return new Networker3Config
            {
                Host = viewModel.AddressText,
                Port = viewModel.PortText,
                Password = GetPasswordFromSecureString(viewModel.Password.Value),
                Username = viewModel.UsernameText,
                IgnoreServerCertificateErrors = viewModel.SslVerificationState == SslVerificationState.Invalid
            };
        }

        /// <summary>
        /// NetworkCredential.Password returns the SecureString contents as a plain string for both
        /// validation and the config.
        /// </summary>
        private string GetPasswordFromSecureString(SecureString str)
        {
            if (str == null)
            {
                throw new ArgumentNullException(nameof(str));
            }

            return new NetworkCredential(string.Empty, str).Password;
        }
    }
}
