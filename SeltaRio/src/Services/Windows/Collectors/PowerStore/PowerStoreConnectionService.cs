/*
 * Builds and drives the connect screen for a storage array. The view model holds the address, the
 * user name and a password kept in a SecureString. Its Next command can run only while all three
 * are filled and the inherited certificate check is neither running nor failed. Focusing the
 * address box saves a baseline, and leaving the box starts the base class's asynchronous check,
 * which reads and writes its state through the small overrides. Pressing Next builds a config from
 * the view model and runs the connection inside a progress modal. On success it stores the target,
 * the adaptor and a config-only collection type in the shared state manager, then moves the wizard
 * on.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.PowerStore;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Collectors.Shared;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using GartaTro.AssetType.PowerStore.Config;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Windows.Collectors.PowerStore
{
    public sealed class PowerStoreConnectionService : SslConnectionServiceBase<PowerStoreConnectionController, ClusterSelectionViewModel>
    {
        // ---- Dependencies ----
        private readonly PowerStoreConnectionController _controller;
        private readonly IStateManager _stateManager;

        protected override string LogPrefix => "PowerStore";

        /// <summary>
        /// Template with a single {0} slot and no port, so a request made from it goes to the
        /// default HTTPS port 443.
        /// </summary>
        protected override string SslVerificationUrl => "https://{0}/api/rest/";

        private readonly ProgressModalController _progressModalController;

        /// <summary>
        /// These overrides are how the base class reads the typed address and reads or sets the
        /// verification state without depending on this view model's members directly.
        /// </summary>
        protected override string GetAddress() => _viewModel.AddressText;
        protected override bool HasEndpointChanged() => _viewModel.HasEnpointChanged();
        protected override SslVerificationState GetSslVerificationState() => _viewModel.SslVerificationState;
        protected override void SetSslVerificationState(SslVerificationState state) => _viewModel.SslVerificationState = state;

        public PowerStoreConnectionService(
            PowerStoreConnectionController controller,
            IStateManager stateManager,
            ISslVerificationService sslVerificationService,
            ITrace logger)
            : base(controller, sslVerificationService, logger)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;
            // _viewModel is inherited and is built once here. GetViewModel only returns it, so the
            // view and the commands share this one instance.
            _viewModel = BuildViewModel();
            // One modal controller per service instance; it is reused for every connect attempt.
            _progressModalController = new ProgressModalController();
        }

        private ClusterSelectionViewModel BuildViewModel()
        {
            // IsPerformanceOptionAvailable is false, which matches the config-only collection type
            // stored after connecting. The password starts as an empty SecureString, so the Length
            // check in validation never sees null.
            var viewModel = new ClusterSelectionViewModel(true)
            {
                ParagraphOne = GetString(StringIndex.PowerStoreParagraphOne),
                AddressLabel = GetString(StringIndex.AddressLabel),
                ConfigAndPerformanceLabel = GetString(StringIndex.ConfigAndPerformanceLabel),
                ConfigOnlyLabel = GetString(StringIndex.ConfigOnlyLabel),
                DurationLabel = GetString(StringIndex.DurationLabel),
                UsernameLabel = GetString(StringIndex.UsernameLabel),
                CancelButtonText = GetString(StringIndex.CancelButtonText),
                NextButtonText = GetString(StringIndex.NextButtonText),
                IsPerformanceOptionAvailable = false,
                Password = new SecureStringField
                {
                    Label = GetString(StringIndex.PasswordLabel),
                    Value = new SecureString()
                }
            };

            // Cancel resets the whole collector process, so anything typed on this screen is
            // dropped.
            viewModel.CancelButtonAction = new RelayCommand(o =>
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None));

            // The first delegate decides whether Next can run; the second performs the connection.
            viewModel.NextButtonAction = new RelayCommand(
                x => ValidateAuthenticationInputs(viewModel),
                o => ConnectToTarget(viewModel)
            );
            
            viewModel.ServerAddressGotFocusCommand = new RelayCommand(_ =>
            {
                // The saved baseline gives HasEnpointChanged something to compare against when
                // focus leaves the box.
                viewModel.SaveEndpointBaseline();
            });
            
            viewModel.ServerAddressLostFocusCommand = new AsyncCommand(OnServerAddressLostFocus);

            SetDurationOptions(viewModel);
            return viewModel;
        }

        public override ClusterSelectionViewModel GetViewModel() => _viewModel;
        
        /// <summary>
        /// Fills the duration dropdown with six entries and preselects 24 hours. If no entry were
        /// exactly 24 hours, FirstOrDefault would return a default pair whose Key is TimeSpan.Zero.
        /// </summary>
        public void SetDurationOptions(ClusterSelectionViewModel viewModel)
        {
            var hourToken = GetString(StringIndex.HourToken);

            var options = new List<KeyValuePair<TimeSpan, string>>();

            AddMinuteDurationToDropdown(options, hourToken);

            viewModel.DurationOptions = new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<TimeSpan, string>>(options);
            // Example: with entries for 10 min, 4, 8, 12, 24 and 48 h, the match is the fifth
            // entry, so SelectedDuration becomes 1.00:00:00.
            viewModel.SelectedDuration = viewModel.DurationOptions
                .FirstOrDefault(x => x.Key.TotalHours == 24).Key;
        }

        private static void AddMinuteDurationToDropdown(
            System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<System.TimeSpan, string>> options,
            string hourToken)
        {
            // minuteToken and hourToken are format strings with one slot, filled here with the
            // number of minutes or hours.
            var minuteToken = GetString(StringIndex.MinuteToken);
            options.Add(new System.Collections.Generic.KeyValuePair<System.TimeSpan, string>(
                System.TimeSpan.FromMinutes(10),
                string.Format(minuteToken, 10)));

            // Appends 4, 8, 12, 24 and 48 hours after the 10-minute entry, so the list stays in
            // ascending order.
            foreach (var hours in new[] { 4, 8, 12, 24, 48 })
            {
                var span = TimeSpan.FromHours(hours);
                options.Add(new KeyValuePair<TimeSpan, string>(span, string.Format(hourToken, hours)));
            }
        }

        private void ConnectToTarget(ClusterSelectionViewModel viewModel)
        {
            // The options are read at click time, so they carry the latest typed values.
            var options = GetConnectionOptions(viewModel);
            // A fresh Progress and token source on every click means handlers from earlier
            // attempts are never attached to this run.
            var progress = new Progress<IProgressDetails>();
            var cancellationTokenSource = new CancellationTokenSource();

            _progressModalController.ShowProgress(options.Host, cancellationTokenSource,
                async proc =>
                {
                    // Forwards each reported percentage to the modal's own reporter.
                    progress.ProgressChanged += (s, e) => proc.Report(e.ProgressPercentage);

                    var adaptor = await ((IAssetTypeProvider)AppRunner.CollectorSession).MakeAssetConnectionAsync(
                        options,
                        progress,
                        cancellationTokenSource.Token);

                    // With a null adaptor, nothing is written to state.
                    if (adaptor is not null)
                    {
                        // The target list has a single entry, built from the typed address.
                        var targetsData = new TargetsInformation
                        {
                            StatusHeader = GetString(StringIndex.StatusText),
                            TargetHeader = GetString(StringIndex.DeviceType),
                            Targets = [new TargetViewModel(viewModel.AddressText)]
                        };
                        // Later wizard steps read these three keys; all three are written
                        // together, before the completion callback navigates.
                        _stateManager.Add(StateKeys.Targets, targetsData);
                        _stateManager.Add(StateKeys.AssetAdaptor, adaptor);
                        _stateManager.Add(StateKeys.CollectionType, CollectionTypes.Config);
                    }
                },
                e => _progressModalController.ReportError("Error", e.Message, e),
                () => _controller.GoNext(false)
            );
        }

        /// <summary>
        /// The password is passed on as the SecureString itself. IgnoreServerCertificateErrors is
        /// false, so certificate problems are not ignored during the connection.
        /// </summary>
        private PowerStoreConfig GetConnectionOptions(ClusterSelectionViewModel viewModel)
        {
            return new PowerStoreConfig
            {
                Host = viewModel.AddressText,
                Password = viewModel.Password.Value,
                Username = viewModel.UsernameText,
                IgnoreServerCertificateErrors = false
            };
        }

        /// <summary>
        /// All conditions must hold. InProgress and Error block Next; any other verification state
        /// allows it. Password.Value.Length counts characters without reading them, so an empty
        /// password fails.
        /// </summary>
        private bool ValidateAuthenticationInputs(ClusterSelectionViewModel viewModel)
        {
            return 
                !string.IsNullOrEmpty(viewModel.AddressText) &&
                !string.IsNullOrEmpty(viewModel.UsernameText) &&
                viewModel.Password.Value.Length > 0 &&
                viewModel.SslVerificationState != SslVerificationState.InProgress &&
                viewModel.SslVerificationState != SslVerificationState.Error;
        }
    }
}
