/*
 * Drives the connection page for a storage cluster collector. It builds one
 * ClusterSelectionViewModel whose commands check the address, username, password and certificate
 * state, then connect through AppRunner.CollectorSession inside a progress modal. A successful
 * connection writes the adaptor, the target list and the collection type into the shared
 * IStateManager under string keys. When performance collection is checked, it also writes gather
 * options and an estimated duration. Certificate checking belongs to the base class, which reaches
 * the view model only through the address and SslVerificationState overrides below.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.Netapp;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.NetApp.Config;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors.Shared;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.Entities;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Helper;
using System.Collections.ObjectModel;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Windows.Collectors.Netapp
{
    /// <summary>
    /// The base class holds _viewModel and the certificate logic, so the overrides here just map
    /// its questions onto the view model's fields.
    /// </summary>
    public sealed class NetappConnectionService : SslConnectionServiceBase<NetappConnectionController, ClusterSelectionViewModel>
    {
        protected override string LogPrefix => "NetApp";

        private readonly NetappConnectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalController;

        /// <summary>
        /// The template has only a host placeholder, so an https address built from it uses the
        /// default port 443.
        /// </summary>
        protected override string SslVerificationUrl => "https://{0}/";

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

        public NetappConnectionService(NetappConnectionController controller, IStateManager stateManager, ISslVerificationService sslVerificationService, ITrace logger) : base(controller, sslVerificationService, logger)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));
            _controller = controller;
            _stateManager = stateManager;
            // This must be assigned before SetDurationOptions runs, because that method writes the
            // duration list and its default into _viewModel.
            _viewModel = GetViewModel();

            _progressModalController = new ProgressModalController();

            SetDurationOptions();
        }

        /// <summary>
        /// Returning the existing _viewModel makes repeated calls hand back one object, so its
        /// commands are created only once. The command lambdas capture the local viewModel rather
        /// than the field.
        /// </summary>
        public override ClusterSelectionViewModel GetViewModel()
        {
            if (_viewModel != null)
                return _viewModel;

            var viewModel = new ClusterSelectionViewModel(true)
            {
                ParagraphOne = Strings.GetString(StringIndex.NETAPP_DESCRIPTION_ONE),
                ParagraphTwo = Strings.GetString(StringIndex.NETAPP_DESCRIPTION_TWO),
                ParagraphThree = string.Format(Strings.GetString(StringIndex.GUI_SUPPORT_TEXT_VAR), CollectionTypeHelper.Instance.GetSupportSite(CollectionType.NetApp)),
                AddressLabel = Strings.GetString(StringIndex.NETAPP_ADDRESS),
                ConfigAndPerformanceLabel = Strings.GetString(StringIndex.NETAPP_COLLECT_CONFIG_AND_PERFORMANCE),
                ConfigOnlyLabel = Strings.GetString(StringIndex.NETAPP_COLLECT_CONFIG),
                DurationLabel = Strings.GetString(StringIndex.NETAPP_COLLECT_DURATION),
                UsernameLabel = Strings.GetString(StringIndex.NETWORKER3_USERNAME),
                CancelButtonText = Strings.GetString(StringIndex.NETWORKER3_CANCEL),
                NextButtonText = Strings.GetString(StringIndex.NETWORKER3_CONTINUE),
                IsPerformanceOptionAvailable = true,
                Password = new SecureStringField
                {
                    Label = Strings.GetString(StringIndex.NETWORKER3_PASSWORD),
                    Value = new SecureString()
                }
            };

            // Cancel resets the collector process through AppRunner. This page sets no
            // BackButtonAction.
            viewModel.CancelButtonAction = new RelayCommand(o =>
            {
                AppRunner.ResetCollectorProcess();
            });

            // ValidateAuthenticationInputs supplies the bool that gates the command, and
            // ConnectToTarget does the work.
            viewModel.NextButtonAction = new RelayCommand(
                _ => ValidateAuthenticationInputs(viewModel),
                _ => { ConnectToTarget(viewModel); });

            // Storing a baseline when focus enters the address field lets HasEndpointChanged tell
            // whether the address was edited by the time focus leaves.
            viewModel.ServerAddressGotFocusCommand = new RelayCommand(_ =>
            {
                viewModel.SaveEndpointBaseline();
            });

            viewModel.ServerAddressLostFocusCommand = new AsyncCommand(async () =>
            {
                await OnServerAddressLostFocus();
            });

            return viewModel;
        }

        /// <summary>
        /// Next is allowed only when address, username and password are all non-empty and the
        /// certificate check is neither running nor failed. An Invalid state still passes, and
        /// GetConnectionOptions turns it into IgnoreServerCertificateErrors. A null Password.Value
        /// makes the password conversion throw ArgumentNullException.
        /// </summary>
        private bool ValidateAuthenticationInputs(ClusterSelectionViewModel viewModel)
        {
            return !string.IsNullOrEmpty(viewModel.AddressText) && !string.IsNullOrEmpty(viewModel.UsernameText) && !string.IsNullOrEmpty(GetPasswordFromSecureString(viewModel.Password.Value)) && viewModel.SslVerificationState != SslVerificationState.InProgress && viewModel.SslVerificationState != SslVerificationState.Error;
        }

        public void SetDurationOptions()
        {
            var options = GetDurationOptions();
            _viewModel.DurationOptions = options;
            // This makes the 72-hour entry the default, using a tolerance compare instead of exact
            // double equality on TotalHours. FirstOrDefault would yield a Key of TimeSpan.Zero if
            // nothing matched, but GetDurationOptions always includes 72 hours.
            _viewModel.SelectedDuration = options.FirstOrDefault(x => Math.Abs(x.Key.TotalHours - 72) < 0.0000000000001).Key;
        }

        /// <summary>
        /// This builds seven choices in ascending order: 10 minutes, then 4, 8, 12 and 24 hours
        /// with the single format, then 48 and 72 hours with the multiple format. The multiple
        /// format's argument is the hour count divided by 24, for example 72 / 24 gives 3.
        /// </summary>
        private static ObservableCollection<KeyValuePair<TimeSpan, string>> GetDurationOptions()
        {
            var hourHoursString = Strings.GetString(StringIndex.NETAPP_COLLECT_DURATION_SINGLE);
            var hourHoursPluralString = Strings.GetString(StringIndex.NETAPP_COLLECT_DURATION_MULTIPLE);
            var minutesString = Strings.GetString(StringIndex.NETAPP_COLLECT_DURATION_MINUTES);
            int[] hours = { 4, 8, 12, 24 };

            var timeSpanAndDescriptions = new List<KeyValuePair<TimeSpan, string>>();

            timeSpanAndDescriptions.Add(new KeyValuePair<TimeSpan, string>(new TimeSpan(0, 10, 0), string.Format(minutesString, 10)));

            foreach (int h in hours)
            {
                var timeSpan = new TimeSpan(h, 0, 0);
                timeSpanAndDescriptions.Add(new KeyValuePair<TimeSpan, string>(timeSpan, string.Format(hourHoursString, h)));
            }

            var thirdTimeSpan = new TimeSpan(48, 0, 0);
            timeSpanAndDescriptions.Add(new KeyValuePair<TimeSpan, string>(thirdTimeSpan, string.Format(hourHoursPluralString, 48 / 24)));

            var fourthTimeSpan = new TimeSpan(72, 0, 0);
            timeSpanAndDescriptions.Add(new KeyValuePair<TimeSpan, string>(fourthTimeSpan, string.Format(hourHoursPluralString, 72 / 24)));

            return new ObservableCollection<KeyValuePair<TimeSpan, string>>(timeSpanAndDescriptions);
        }

        private void ConnectToTarget(ClusterSelectionViewModel viewModel)
        {
            var oConfig = GetConnectionOptions(viewModel);
            var isPerformanceCollectionChecked = viewModel.WithPerformanceCollection;
            // A new Progress and token source are made for each attempt. The token source goes to
            // the modal, and its token goes to MakeAssetConnection.
            Progress<double> progress = new Progress<double>();
            CancellationTokenSource tokenSource = new CancellationTokenSource();

            var operation = string.Format(Strings.GetString(StringIndex.OPERATION_CONNECTING), viewModel.AddressText);
            var error = Strings.GetString(StringIndex.ERROR_COLLECTING);

            // The work lambda sets this and the completion lambda reads it, which is how the
            // warning decision reaches GoNext.
            bool showWarning = false;

            _progressModalController.ShowProgress(oConfig.Host, tokenSource, async proc =>
            {
                // Each progress value from the connection is forwarded to the modal's reporter.
                // The handler is attached per attempt because progress is local to this call.
                progress.ProgressChanged += (s, e) =>
                {
                    proc.Report(e);
                };
                var assetResponse = await AppRunner.CollectorSession.MakeAssetConnection(CollectionType.NetApp.ToString(), JObject.FromObject(oConfig), progress, tokenSource.Token);
                // A null response skips every state write below.
                if (assetResponse != null)
                {
                    var adaptorInformation = assetResponse.Information.ToObject<NetAppInformation>();
                    // A warning is needed when the target reports HTTP for performance data and
                    // either Is7Mode is set or performance collection was chosen. For example,
                    // Is7Mode false with performance unchecked gives no warning even over HTTP.
                    showWarning = (adaptorInformation.Is7Mode || isPerformanceCollectionChecked) && adaptorInformation.IsUsingHttpForPerformance;

                    var collectionType = isPerformanceCollectionChecked ? "configAndPerformance" : "config";

                    var targets = new TargetsInformation
                    {
                        StatusHeader = Strings.GetString(StringIndex.CONNECTION_UI_TABLE_STATUS_HEADER),
                        TargetHeader = Strings.GetString(StringIndex.CONNECTION_UI_TABLE_CLUSTER_NAME_HEADER),
                        Targets = new List<TargetViewModel>
                        {
                            new TargetViewModel(oConfig.Host)
                        }
                    };

                    // State is keyed by plain strings, so renaming a key breaks any reader that
                    // still uses the old name.
                    _stateManager.Add("Targets", targets);
                    _stateManager.Add("AssetAdaptor", assetResponse);

                    if (isPerformanceCollectionChecked)
                    {
                        // Convert.ToUInt32 rounds the double seconds; the 72-hour default gives
                        // 259200.
                        var opts = new NetAppGatherOptions() { DurationInSeconds = Convert.ToUInt32(viewModel.SelectedDuration.TotalSeconds) };

                        const double extraProgressForFolderCreation = 20;
                        const double extraProcessPerMachine = 10;
                        const int numMachines = 1;
                        // This adds 20 seconds for folder creation and 10 seconds per machine,
                        // with one machine. For the 72-hour default that is 259200 + 20 + 10 =
                        // 259230.
                        var estimatedCollectionDurationInSeconds = viewModel.SelectedDuration.TotalSeconds + extraProgressForFolderCreation + extraProcessPerMachine * numMachines;

                        _stateManager.Add("CollectionDurationSeconds", estimatedCollectionDurationInSeconds);
                        _stateManager.Add("Options", opts);
                    }

                    // This key is written in both modes, unlike Options and
                    // CollectionDurationSeconds, which exist only for performance collection.
                    _stateManager.Add("CollectionType", collectionType);
                }
            }, e =>
            {
                // This is the error handler given to ShowProgress. It shows the exception's
                // message in the modal under an "Error" title.
                _progressModalController.ReportError("Error", e.Message, e);
            }, () =>
            {
                // The flag passed is the inverse of showWarning, so it is true only when no
                // warning is needed. The controller itself is the second argument.
                _controller.GoNext(!showWarning, _controller);
            });
        }

        private NetAppConfig GetConnectionOptions(ClusterSelectionViewModel viewModel)
        {
            // Certificate errors are ignored only when the check ended in Invalid; every other
            // state that passes validation keeps certificate validation on.
            return new NetAppConfig
            {
                Host = viewModel.AddressText,
                Password = GetPasswordFromSecureString(viewModel.Password.Value),
                User = viewModel.UsernameText,
                IgnoreServerCertificateErrors = viewModel.SslVerificationState == SslVerificationState.Invalid
            };
        }

        private string GetPasswordFromSecureString(SecureString str)
        {
            if (str == null)
            {
                throw new ArgumentNullException(nameof(str));
            }

            // NetworkCredential.Password returns the SecureString contents as a plain string,
            // which both the validation check and the connection config use.
            return new NetworkCredential(string.Empty, str).Password;
        }
    }
}
