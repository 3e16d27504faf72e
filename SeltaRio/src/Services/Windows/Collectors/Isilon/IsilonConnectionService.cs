/*
 * Drives the connection page for another storage cluster collector, built on an SSL-checking base
 * class. The overridden hooks point that base at the view model's address, its endpoint-change
 * check and its verification state. The constructor builds the view model. Focusing the address
 * field saves an endpoint baseline, and leaving it runs OnServerAddressLostFocus asynchronously.
 * Next is enabled only when the fields are filled and SSL verification is neither running nor
 * failed. ConnectToTarget then opens the asset connection in a progress modal and stores the
 * adaptor, collection type, gather options and, for performance runs, the expected duration before
 * the controller advances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using DotNetPLog;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.Isilon;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.Isilon.Config;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json.Linq;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Windows.Collectors.Isilon
{
    public sealed class IsilonConnectionService : SslConnectionServiceBase<IsilonConnectionController, ClusterSelectionViewModel>
    {
        private readonly IsilonConnectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalController;

        protected override string LogPrefix => "Isilon";
        /// <summary>
        /// The {0} placeholder is filled with the host when the base class checks the certificate.
        /// </summary>
        protected override string SslVerificationUrl => "https://{0}:8080/";
        protected override string? GetAddress() => _viewModel.AddressText;
        protected override bool HasEndpointChanged() => _viewModel.HasEnpointChanged();
        protected override SslVerificationState GetSslVerificationState() => _viewModel.SslVerificationState;
        protected override void SetSslVerificationState(SslVerificationState state) => _viewModel.SslVerificationState = state;

        public IsilonConnectionService(IsilonConnectionController controller,
            IStateManager stateManager,
            ISslVerificationService sslVerificationService,
            ITrace logger) : base(controller, sslVerificationService, logger)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;
            _viewModel = SetViewModel();
            _progressModalController = new ProgressModalController();
        }

        public override ClusterSelectionViewModel GetViewModel() => _viewModel;

        /// <summary>
        /// Builds five options (10 minutes, then 4, 8, 12 and 24 hours) and selects the 24-hour
        /// entry, which is always present, so the default is one day.
        /// </summary>
        public void SetDurationOptions(ClusterSelectionViewModel viewModel)
        {
            string hourDurationToken = Strings.GetString(StringIndex.HourDurationToken);
            List<KeyValuePair<TimeSpan, string>> durationOptions = new List<KeyValuePair<TimeSpan, string>>();

            AddMinuteDurationToDropdown(durationOptions, hourDurationToken);
            viewModel.DurationOptions = new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<TimeSpan, string>>(durationOptions);

            TimeSpan defaultOption = viewModel.DurationOptions.FirstOrDefault(x => x.Key.TotalHours == 24).Key;
            viewModel.SelectedDuration = defaultOption;
        }

        /// <summary>
        /// Hour labels use the token passed in, while the 10-minute label uses its own minute
        /// token.
        /// </summary>
        private static void AddMinuteDurationToDropdown(List<KeyValuePair<TimeSpan, string>> options, string hourToken)
        {
            string minuteDurationToken = Strings.GetString(StringIndex.MinuteDurationToken);
            options.Add(new KeyValuePair<TimeSpan, string>(TimeSpan.FromMinutes(10), string.Format(minuteDurationToken, 10)));

            foreach (int hour in new[] { 4, 8, 12, 24 })
            {
                TimeSpan timeSpan = TimeSpan.FromHours(hour);
                options.Add(new KeyValuePair<TimeSpan, string>(timeSpan, string.Format(hourToken, hour)));
            }
        }

        private void ConnectToTarget(ClusterSelectionViewModel viewModel)
        {
            var cts = new CancellationTokenSource();

            string progressMessage = string.Format(Strings.GetString(StringIndex.Upload_In_Progress_Message), viewModel.AddressText);
            _ = Strings.GetString(StringIndex.Upload_Error_Message);

            bool isPerformanceCollectionChecked = viewModel.WithPerformanceCollection;
            // The config is built before the modal opens. The password is passed on as the
            // SecureString itself, not converted to plain text.
            IsilonConfig connectOptions = GetAdaptorConfig(viewModel);

            _progressModalController.ShowProgress(
                connectOptions.Host,
                cts,
                async (proc) =>
                {
                    // The connection reports IProgressDetails objects; only their percentage is
                    // forwarded to the modal.
                    var progress = new Progress<IProgressDetails>();
                    progress.ProgressChanged += (s, e) =>
                    {
                        proc.Report(e.ProgressPercentage);
                    };

                    var adaptor = await AppRunner.CollectorSession.MakeAssetConnectionAsync(connectOptions, progress, cts.Token);
                    // The adaptor is stored as returned, with no null check before it.
                    _stateManager.Add("AssetAdaptor", adaptor);
                    _stateManager.Add("CollectionType", isPerformanceCollectionChecked ? "configAndPerformance" : "config");
                    // Config-only runs store null under "Options"; performance runs store the
                    // gather options serialized as a JObject.
                    _stateManager.Add("Options", isPerformanceCollectionChecked ? JObject.FromObject(GetGatherOptions(viewModel)): null);

                    if (viewModel.WithPerformanceCollection)
                    {
                        // Five seconds are added to the chosen span, so 24 hours (86400 s) is
                        // recorded as 86405 s.
                        double extraTimeInSeconds = 5.0;
                        _stateManager.Add("CollectionDurationSeconds", viewModel.SelectedDuration.TotalSeconds + extraTimeInSeconds);
                    }
                }, e =>
                {
                    _progressModalController.ReportError("Error", e.Message);
                }, () =>
                {
                    // Called when progress completes successfully
                    _controller.GoNext();
                });
        }

        private IsilonGatherOptions GetGatherOptions(ClusterSelectionViewModel viewModel)
        {
            // The duration is sent in whole seconds, e.g. 10 minutes gives 600.
            return new IsilonGatherOptions
            {
                DurationInSeconds = Convert.ToUInt32(viewModel.SelectedDuration.TotalSeconds)
            };
        }

        private IsilonConfig GetAdaptorConfig(ClusterSelectionViewModel viewModel)
        {
            return new IsilonConfig
            {
                Host = viewModel.AddressText,
                Username = viewModel.UsernameText,
                Password = viewModel.Password.Value,
                IgnoreServerCertificateErrors = viewModel.SslVerificationState == SslVerificationState.Invalid
            };
        }

        private ClusterSelectionViewModel SetViewModel()
        {
            var viewModel = new ClusterSelectionViewModel(true)
            {
                AddressLabel = Strings.GetString(StringIndex.NetApp_ONTAP_Address_Label),
                UsernameLabel = Strings.GetString(StringIndex.Username),
                ParagraphOne = Strings.GetString(StringIndex.ONTAP_Connection_Paragraph),
                ParagraphTwo = Strings.GetString(StringIndex.ONTAP_Your_Credentials_Will),
                ParagraphThree = string.Format(Strings.GetString(StringIndex.Find_Cluster_Credentials), "https://support.example/kbdoc/000228822"),
                CancelButtonText = Strings.GetString(StringIndex.Cancel_Button_Label),
                NextButtonText = Strings.GetString(StringIndex.Next_Button_Label),
                ConfigAndPerformanceLabel = Strings.GetString(StringIndex.Performance_And_Configuration),
                DurationLabel = Strings.GetString(StringIndex.Duration_Label),
                NetAppLimitedPreviewMessage = Strings.GetString(StringIndex.NetApp_Limit_Preview_Message),
                IsPerformanceOptionAvailable = true,
                Password = new Models.Classes.SecureStringField
                {
                    Label = Strings.GetString(StringIndex.Password),
                    Value = new SecureString()
                },
            };

            viewModel.CancelButtonAction = new RelayCommand(o =>
            {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true);
            });

            // The enable check runs ValidateAuthenticationInputs, which also depends on the SSL
            // verification state, not only on the filled fields.
            viewModel.NextButtonAction = new RelayCommand(
            a => ValidateAuthenticationInputs(viewModel),
            x =>
            {
                ConnectToTarget(viewModel);
            });

            // The baseline saved here is what HasEndpointChanged compares against when the field
            // later loses focus.
            viewModel.ServerAddressGotFocusCommand = new RelayCommand(a =>
            {
                // Store the current endpoint when focus is gained
                viewModel.SaveEndpointBaseline();
            });

            viewModel.ServerAddressLostFocusCommand = new AsyncCommand(OnServerAddressLostFocus, null);

            return viewModel;
        }

        /// <summary>
        /// Returns false when any field is empty, then false while verification is running or has
        /// failed. Otherwise it returns true, which includes the Invalid state and any other state.
        /// </summary>
        private static bool ValidateAuthenticationInputs(ClusterSelectionViewModel viewModel)
        {
            // Check for empty fields
            if (string.IsNullOrEmpty(viewModel.AddressText) ||
                string.IsNullOrEmpty(viewModel.UsernameText) ||
                viewModel.Password.Value.Length == 0)
            {
                return false;
            }

            // Disable Next button while SSL verification is in progress or if SSL verification failed
            if (viewModel.SslVerificationState == SslVerificationState.InProgress ||
                viewModel.SslVerificationState == SslVerificationState.Error)
            {
                return false;
            }

            return true;
        }
    }
}
