/*
 * Builds and drives the connection page for a storage cluster collector. The constructor creates
 * the view model with its labels, commands and duration choices. The Next command, enabled once
 * address, username and password are filled in, hands the entries to ConnectToTarget. That method
 * turns the address and password into a config and opens the asset connection inside a progress
 * modal. When an adaptor comes back, it records the target, the adaptor, the collection type and,
 * for performance runs, the options and expected duration in the shared state manager under string
 * keys. The modal's error callback reports failures, and its completion callback advances the
 * controller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using DotNetPLog;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.IBMStorwize;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Collectors.Shared;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.Storwize.Config;
using GartaTro.Collector.Common.Helper;
using Newtonsoft.Json.Linq;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Windows.Collectors.IBMStorwize
{
    public sealed class IBMStorwizeConnectionService : ServiceBase<IBMStorwizeConnectionController, ClusterSelectionViewModel>
    {
        private readonly IBMStorwizeConnectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalController;

        public IBMStorwizeConnectionService(IBMStorwizeConnectionController controller,
            IStateManager stateManager) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;
            // SetDurationOptions writes into _viewModel, so the view model must be assigned first
            // or that call fails on a null reference.
            _viewModel = SetModel();
            SetDurationOptions();
            _progressModalController = new ProgressModalController();
        }

        public override ClusterSelectionViewModel GetViewModel() => _viewModel;

        public ClusterSelectionViewModel SetModel()
        {
            var viewModel = new ClusterSelectionViewModel()
            {
                ParagraphOne = Strings.GetString(StringIndex.IBM_Storwize_System_Paragraph_1),
                ParagraphTwo = Strings.GetString(StringIndex.IBM_Storwize_System_Paragraph_2),
                ParagraphThree = String.Format(Strings.GetString(StringIndex.Find_Cluster_Credentials), SeltaRio.Utility.Enums.SingeltonBase<CollectionTypeHelper>.Instance.GetSupportSite(CollectionType.Storwize)),

                ConfigAndPerformanceLabel = Strings.GetString(StringIndex.Config_Plus_Performance_Mode),
                ConfigOnlyLabel = Strings.GetString(StringIndex.Config_Only_Mode),
                DurationLabel = Strings.GetString(StringIndex.Performance_Duration_Label),
                UsernameLabel = Strings.GetString(StringIndex.Username),
                CancelButtonText = Strings.GetString(StringIndex.Cancel_Button_Label),
                NextButtonText = Strings.GetString(StringIndex.Next_Button_Label),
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

            // The first delegate is the enable check: all three fields must be non-empty. The
            // password is tested by its SecureString length because its text cannot be read
            // directly.
            viewModel.NextButtonAction = new RelayCommand(
            x => !string.IsNullOrEmpty(viewModel.AddressText) &&
                  !string.IsNullOrEmpty(viewModel.UsernameText) &&
                  viewModel.Password.Value.Length > 0,
            x =>
            {
                ConnectToTarget(viewModel);
            });

            return viewModel;
        }

        public void SetDurationOptions()
        {
            var durationOptions = GetDurationOptions();
            _viewModel.DurationOptions = durationOptions;
            // The options always include a 72-hour entry, so the default is three days. If it were
            // absent, FirstOrDefault would return a default pair whose Key is TimeSpan.Zero.
            var maxHoursOption = durationOptions.FirstOrDefault(x => x.Key.TotalHours == 72).Key;
            _viewModel.SelectedDuration = maxHoursOption;
        }

        /// <summary>
        /// Produces seven ascending options: 10 minutes, then 4, 8, 12 and 24 hours, then 48 and 72
        /// hours. The last two are labelled through the custom token with 2 and 3, so each format
        /// token is expected to take the number as its first argument.
        /// </summary>
        private static ObservableCollection<KeyValuePair<TimeSpan, string>> GetDurationOptions()
        {
            string durationToken = Strings.GetString(StringIndex.HourDurationToken);
            var durationOptions = new List<KeyValuePair<TimeSpan, string>>();

            // Add minute duration
            string minuteDurationToken = Strings.GetString(StringIndex.MinuteDurationToken);
            durationOptions.Add(new KeyValuePair<TimeSpan, string>(TimeSpan.FromMinutes(10), String.Format(minuteDurationToken, 10)));

            // Add hours
            foreach (int hour in new[] { 4, 8, 12, 24 })
            {
                TimeSpan timeSpan = TimeSpan.FromHours(hour);
                durationOptions.Add(new KeyValuePair<TimeSpan, string>(timeSpan, String.Format(durationToken, hour)));
            }

            // Add 2 days duration
            string customHourDurationToken = Strings.GetString(StringIndex.CustomHourDurationToken);
            TimeSpan twoDays = TimeSpan.FromHours(48);
            durationOptions.Add(new KeyValuePair<TimeSpan, string>(twoDays, String.Format(customHourDurationToken, 2)));

            // Add 3 days duration
            TimeSpan threeDays = TimeSpan.FromHours(72);
            durationOptions.Add(new KeyValuePair<TimeSpan, string>(threeDays, String.Format(customHourDurationToken, 3)));

            return new ObservableCollection<KeyValuePair<TimeSpan, string>>(durationOptions);
        }

        /// <summary>
        /// Flow: parse the address, show the modal with a background connect step, store the
        /// results in state, then move on through the completion callback.
        /// </summary>
        private void ConnectToTarget(ClusterSelectionViewModel viewModel)
        {
            StorwizeConfig connectionOptions;
            try
            {
                connectionOptions = GetConnectionOptions(viewModel);
            }
            catch (FormatException e)
            {
                // Only the port parse failure is caught here; its message appears in the modal and
                // no connection is attempted.
                _progressModalController.ReportError("Error", e.Message, e);
                return;
            }
            // Read before the async step so the choice at the moment Next was clicked decides the
            // collection type and options.
            bool isPerformanceCollectionChecked = viewModel.WithPerformanceCollection;
            var progress = new Progress<double>();
            // The same source goes to the modal and to the connection call, so cancelling the
            // modal also cancels the connection attempt.
            CancellationTokenSource cts = new();

            _progressModalController.ShowProgress(
                connectionOptions.Host,
                cts,

                async (proc) =>
            {
                // Forwards each progress value from the connection into the modal's own reporter.
                progress.ProgressChanged += ((s, e) =>
                {
                    proc.Report(e);
                });

                // The config is serialized to a JObject and the asset type is passed as the enum
                // name string.
                var adaptor = await AppRunner.CollectorSession.MakeAssetConnection(SeltaRio.Utility.Enums.CollectionType.Storwize.ToString(), JObject.FromObject(connectionOptions), progress, cts.Token);
                var collectionType = isPerformanceCollectionChecked ? "configAndPerformance" : "config";

                // With a null adaptor nothing is written to state.
                if (adaptor != null)
                {
                    var targets = new TargetsInformation()
                    {
                        StatusHeader = Strings.GetString(StringIndex.Success_Lowercase),
                        TargetHeader = Strings.GetString(StringIndex.Storwize_System),
                        Targets = new List<TargetViewModel>() { new TargetViewModel(connectionOptions.Host) },
                    };

                    _stateManager.Add("Targets", targets);
                    _stateManager.Add("AssetAdaptor", adaptor);

                    // The stored total duration adds these 30 seconds to the chosen span. For
                    // example, 4 hours is 14400 s and becomes 14430 s, while the options sent to
                    // the collector keep 14400.
                    double performanceConfigSettleTimeInSeconds = 20.0;
                    double performanceConfigMandatoryTimeInSeconds = 10;

                    if (isPerformanceCollectionChecked)
                    {
                        var storwizePerformanceOptions = new StorwizePerformanceOptions
                        {
                            DurationInSeconds = Convert.ToUInt32(viewModel.SelectedDuration.TotalSeconds)
                        };
                        _stateManager.Add("CollectionDurationSeconds", viewModel.SelectedDuration.TotalSeconds + performanceConfigSettleTimeInSeconds + performanceConfigMandatoryTimeInSeconds);
                        _stateManager.Add("Options", storwizePerformanceOptions);
                    }

                    _stateManager.Add("CollectionType", collectionType);
                }
            }, (e) =>
            {
                _progressModalController.ReportError("Error", e.Message, e);
            }, () =>
            {
                _controller.GoNext();

            });
        }

        /// <summary>
        /// "host:8443" gives Host "host" and Port 8443. Text with no colon, or with more than one
        /// colon, becomes the whole Host and leaves Port at its default. A second part that is not
        /// a number from 0 to 65535, such as "host:70000", throws FormatException.
        /// </summary>
        private StorwizeConfig GetConnectionOptions(ClusterSelectionViewModel viewModel)
        {
            string[]? address = viewModel?.AddressText?.Split(':');

            if (address != null && address.Length == 2)
            {
                if (!ushort.TryParse(address[1], out ushort port))
                {
                    throw new FormatException($"Invalid port number: {address[1]}");
                }

                return new StorwizeConfig
                {
                    Host = address[0],
                    Password = GetPasswordFromSecureString(viewModel.Password.Value),
                    User = viewModel.UsernameText,
                    Port = port,
                };
            }

            return new StorwizeConfig
            {
                Host = viewModel.AddressText,
                Password = GetPasswordFromSecureString(viewModel.Password.Value),
                User = viewModel.UsernameText,
            };
        }

        /// <summary>
        /// Wrapping the SecureString in a NetworkCredential with an empty user name is how the
        /// plain password text is obtained for the config.
        /// </summary>
        private string GetPasswordFromSecureString(SecureString str)
        {
            if (str == null)
            {
                throw new ArgumentNullException(nameof(str));
            }

            NetworkCredential credentials = new(string.Empty, str);
            return credentials.Password;
        }
    }
}
