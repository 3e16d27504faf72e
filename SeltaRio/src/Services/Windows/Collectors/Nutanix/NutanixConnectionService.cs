/*
 * Drives the cluster-connection screen: it builds and caches one ClusterSelectionViewModel whose
 * Next command is gated by ValidateAuthenticationInputs and runs ConnectToTarget. The version
 * stored under "VersionSelected" by the version-selection screen decides, through _isV4Selected,
 * the address label, the port field, the SSL check URL, and the port and ProviderType of the
 * NutanixConfig. That flag starts false and only ApplyVersionToViewModel sets it, so that method
 * must run after a version is stored and before the user connects. ConnectToTarget opens the
 * connection inside a progress modal and, on completion, puts the asset adaptor and collection
 * type into the shared state manager before moving on.
 */
namespace SeltaRio.Services.Windows.Collectors.Nutanix
{
    using DotNetPLog;
    using SeltaRio.Controllers.Modals.Workloads;
    using SeltaRio.Controllers.Windows.Collectors.Nutanix;
    using SeltaRio.Models.Classes;
    using SeltaRio.Models.Commands;
    using SeltaRio.Models.ViewModels.Collectors;
    using SeltaRio.Services.Collectors.State;
    using SeltaRio.Services.Windows.Base;
    using SeltaRio.Utility.Enums;
    using GartaTro.AssetType.Nutanix;
    using GartaTro.Collector.Common.Helper;
    using GartaTro.Collector.Common.Interfaces;
    using GartaTro.Collector.Next.Interfaces;
    using GartaTro.Collector.Nutanix.Models;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Windows;

    public sealed class NutanixConnectionService : SslConnectionServiceBase<
            NutanixConnectionController,
            ClusterSelectionViewModel
        >
    {
        /// <summary>
        /// Must match the key NutanixVersionSelectionService writes in GoNextStep; if the key
        /// differs, both lookups below fall back to the legacy path.
        /// </summary>
        private const string VersionSelectedKey = "VersionSelected";

        private readonly NutanixConnectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalController;

        /// <summary>
        /// True when the stored version is CollectorVersionOptions.V2, which the version screen
        /// assigns to its v4 API radio button; until ApplyVersionToViewModel runs it stays false.
        /// </summary>
        private bool _isV4Selected = false;

        protected override string LogPrefix => "Nutanix";
        protected override string SslVerificationUrl =>
            _isV4Selected
                ? $"https://{{0}}:{(!string.IsNullOrEmpty(_viewModel?.PortText) ? _viewModel.PortText : "9440")}/api/clustermgmt/v4.1/config/storage-containers"
                : "https://{0}:9440/PrismGateway/services/rest/v2.0/storage_containers/";

        protected override string GetAddress() => _viewModel.AddressText;
        protected override bool HasEndpointChanged() => _viewModel.HasEnpointChanged();
        protected override SslVerificationState GetSslVerificationState() => _viewModel.SslVerificationState;
        protected override void SetSslVerificationState(SslVerificationState state) => _viewModel.SslVerificationState = state;

        public NutanixConnectionService(
            NutanixConnectionController controller,
            IStateManager stateManager,
            ISslVerificationService sslVerificationService,
            ITrace logger)
            : base(controller, sslVerificationService, logger)
        {
            GartaTro.Collector.Common.Helper.Enforce.NotNull(controller, nameof(controller));
            GartaTro.Collector.Common.Helper.Enforce.NotNull(stateManager, nameof(stateManager));
            _controller = controller;
            _stateManager = stateManager;
            // GetViewModel caches its result, so the instance built here is the one every later
            // call returns.
            _viewModel = GetViewModel();
            _progressModalController = new ProgressModalController();
        }

        /// <summary>
        /// Populate the view model with cluster connection properties.
        /// </summary>
        /// <returns></returns>
        public override ClusterSelectionViewModel GetViewModel()
        {
            // Returning the cached instance keeps the commands and SSL state bound to a single
            // view model.
            if (_viewModel != null)
            {
                return _viewModel;
            }

            // The port field is shown only when the stored version is V2, the v4 API choice; with
            // no stored version it stays collapsed.
            bool showLegacyPort = false;
            if (_stateManager.Contains<CollectorVersionOptions>(VersionSelectedKey))
            {
                showLegacyPort = _stateManager.Get<CollectorVersionOptions>(VersionSelectedKey) == CollectorVersionOptions.V2;
            }

            ClusterSelectionViewModel viewModel = new(true)
            {
                ParagraphOne = Strings.GetString(Strings.StringIndex.LROCollectorClusterSelectionParagraphOne),
                AddressLabel = Strings.GetString(Strings.StringIndex.LROCollectorClusterSelectionIPAddressLabel),
                UsernameLabel = Strings.GetString(Strings.StringIndex.LROCollectorClusterSelectionUsernameLabel),
                CancelButtonText = Strings.GetString(Strings.StringIndex.LROCollectorCancelButtonText),
                NextButtonText = Strings.GetString(Strings.StringIndex.LROCollectorNextButtonText),
                IsPerformanceOptionAvailable = false,
                Password = new SecureStringField
                {
                    Label = Strings.GetString(Strings.StringIndex.LROCollectorClusterSelectionPasswordLabel),
                    Value = new System.Security.SecureString()
                },
                PortVisibility = showLegacyPort ? Visibility.Visible : Visibility.Collapsed,
                PortLabel = "Port",
                PortText = "9440",
            };

            // The delegates capture the local viewModel because _viewModel is still null whenever
            // this point is reached.
            Predicate<object> canExecuteNextButton = _ => ValidateAuthenticationInputs(viewModel);
            Action<object> nextButtonAction = _ => ConnectToTarget(viewModel);
            viewModel.CancelButtonAction = new RelayCommand(_ => AppRunner.ResetCollectorProcess());
            viewModel.NextButtonAction = new RelayCommand(canExecuteNextButton, nextButtonAction);
            // Gaining focus records a baseline of the endpoint, which the HasEndpointChanged check
            // uses after focus is lost.
            viewModel.ServerAddressGotFocusCommand = new RelayCommand(_ => viewModel.SaveEndpointBaseline());
            viewModel.ServerAddressLostFocusCommand = new AsyncCommand(OnServerAddressLostFocus);

            return viewModel;
        }

        /// <summary>
        /// Set up the Time Interval Trace Capture selector values.
        /// </summary>
        /// <param name="viewModel"></param>
        public void SetDurationOptions(ClusterSelectionViewModel viewModel)
        {
            // Builds the choices of 10 minutes and 4, 8, 12 and 24 hours, labelled through the
            // tokens' placeholder, and preselects 24 hours.
            string hourToken = Strings.GetString(Strings.StringIndex.LROCollectorClusterSelectionTimeIntervalToken);
            List<KeyValuePair<TimeSpan, string>> options = new();
            AddMinuteDurationToDropdown(options, hourToken);

            viewModel.DurationOptions = new ObservableCollection<KeyValuePair<TimeSpan, string>>(options);
            // TotalHours == 24 matches exactly one entry, so the default is one day; without that
            // entry, FirstOrDefault would yield a zero TimeSpan.
            viewModel.SelectedDuration = viewModel.DurationOptions.FirstOrDefault(x => x.Key.TotalHours == 24).Key;
        }

        /// <summary>
        /// Update view model UI for V4 vs V2 after construction (e.g. version selected later or state restored).
        /// </summary>
        public void ApplyVersionToViewModel()
        {
            // Cleared first so that a state with no stored version falls back to the legacy path
            // instead of keeping an earlier choice.
            _isV4Selected = false;
            if (_stateManager.Contains<CollectorVersionOptions>(VersionSelectedKey))
            {
                CollectorVersionOptions version = _stateManager.Get<CollectorVersionOptions>(VersionSelectedKey);
                // V2 is the value the version screen gives its v4 API option, hence this
                // comparison.
                _isV4Selected = version == CollectorVersionOptions.V2;
            }

            _viewModel.AddressLabel = _isV4Selected ? "Prism Central IP" : Strings.GetString(Strings.StringIndex.LROCollectorClusterSelectionIPAddressLabel);
            _viewModel.PortVisibility = _isV4Selected ? Visibility.Visible : Visibility.Collapsed;
            _viewModel.PortLabel = "Port";
            // Any port typed earlier is reset to 9440 on every call.
            _viewModel.PortText = "9440";
            _viewModel.ParagraphOne = _isV4Selected
                ? "Select your Nutanix Prism Central instance by entering the IP address and authentication credentials."
                : "Select your Nutanix cluster by entering the IP address and authentication credentials. Please note you can only scan one cluster at a time.";
        }

        /// <summary>
        /// Add the minute & hour thresholds for the Time Interval dropdown.
        /// </summary>
        /// <param name="options"></param>
        /// <param name="hourToken"></param>
        private static void AddMinuteDurationToDropdown(List<KeyValuePair<TimeSpan, string>> options, string hourToken)
        {
            string minuteToken = Strings.GetString(Strings.StringIndex.LROCollectorClusterSelectionTimeMinutesToken);
            options.Add(new KeyValuePair<TimeSpan, string>(TimeSpan.FromMinutes(10), string.Format(minuteToken, 10)));
            int[] hourIntervals = { 4, 8, 12, 24 };
            foreach (int hour in hourIntervals)
            {
                TimeSpan duration = TimeSpan.FromHours(hour);
                options.Add(new KeyValuePair<TimeSpan, string>(duration, string.Format(hourToken, hour)));
            }
        }

        private void ConnectToTarget(ClusterSelectionViewModel viewModel)
        {
            // Snapshot of the current inputs, with the password unwrapped to a plain string.
            NutanixConfig connectionOptions = GetConnectionOptions(viewModel);

            // Progress<T> raises ProgressChanged through the synchronization context captured here
            // on the calling thread, and the work delegate forwards each report to the modal's
            // reporter.
            var progress = new Progress<double>();
            var tokenSource = new CancellationTokenSource();
            // Set by the work delegate and read by the completion callback, which stores it in
            // state.
            IAssetAdaptor asset = null;

            _progressModalController.ShowProgress(
              connectionOptions.PrismIp,
              tokenSource,
              async (proc) =>
              {
                  progress.ProgressChanged += (s, e) => proc.Report(e);
                  // The config goes as JSON with the collection type passed by name, and the call
                  // shares the token source that was handed to the modal.
                  asset = await AppRunner.CollectorSession.MakeAssetConnection(
                      CollectionType.Nutanix.ToString(),
                      JObject.FromObject(connectionOptions),
                      progress, // IProgress
                      tokenSource.Token // CancellationToken
                  );
              },
              (e) =>
              {
                  // A NutanixConnectionException supplies its own Title for the error dialog; any
                  // other exception is shown under a generic "Error" title.
                  if (e is NutanixConnectionException nex)
                  {
                      _progressModalController.ReportError(nex.Title, e.Message, e);
                  }
                  else
                  {
                      _progressModalController.ReportError("Error", e.Message, e);
                  }
              },
              () =>
              {
                  // Stores the adaptor and the "config" collection type under the same keys the
                  // Netbackup screen fills with "files", then advances.
                  _stateManager.Add("AssetAdaptor", asset);
                  _stateManager.Add("CollectionType", "config");

                  _controller.GoNext();
              });
        }

        /// <summary>
        /// Transform viewmodel into config
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        private NutanixConfig GetConnectionOptions(ClusterSelectionViewModel viewModel)
        {
            return new NutanixConfig
            {
                PrismIp = viewModel.AddressText,
                Password = GetPasswordFromSecureString(viewModel.Password.Value),
                Username = viewModel.UsernameText,
                Port = _isV4Selected && !string.IsNullOrEmpty(viewModel.PortText) ? viewModel.PortText : "9440",
                ProviderType = _isV4Selected ? ProviderType.V4 : ProviderType.V1,
            };
        }

        /// <summary>
        /// Transform secure string password into string.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string GetPasswordFromSecureString(System.Security.SecureString str)
        {
            GartaTro.Collector.Common.Helper.Enforce.NotNull(str, nameof(str));
            // NetworkCredential exposes the SecureString's contents as a plain string through its
            // Password property.
            NetworkCredential credential = new(string.Empty, str);
            return credential.Password;
        }

        /// <summary>
        /// Verify that all required data is completed.
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        private bool ValidateAuthenticationInputs(ClusterSelectionViewModel viewModel)
        {
            // Next is enabled only when address, password and username are filled and no SSL check
            // is running or has failed; the password is unwrapped on every evaluation.
            bool baseValid = !string.IsNullOrEmpty(viewModel.AddressText) &&
                            !string.IsNullOrEmpty(GetPasswordFromSecureString(viewModel.Password.Value)) &&
                            !string.IsNullOrEmpty(viewModel.UsernameText) &&
                            viewModel.SslVerificationState != SslVerificationState.InProgress &&
                            viewModel.SslVerificationState != SslVerificationState.Error;

            // Additional validations for the v4 API (V2 selection)
            if (_isV4Selected)
            {
                // Port is required and must be valid for the v4 API
                baseValid = baseValid &&
                           !string.IsNullOrEmpty(viewModel.PortText) &&
                           IsValidPort(viewModel.PortText);
            }

            return baseValid;
        }

        private static bool IsValidPort(string portText)
        {
            // int.TryParse with default styles accepts surrounding spaces and a sign, so " 9440"
            // passes, while "0", "65536" and "abc" fail.
            return int.TryParse(portText, out int port) && port >= 1 && port <= 65535;
        }
    }
}
