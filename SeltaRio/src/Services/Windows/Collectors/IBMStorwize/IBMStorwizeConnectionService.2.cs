/*
 * Builds the connection screen for a cluster collection, then connects and records what the
 * following steps read from shared state. The constructor creates the view model once and fills in
 * the duration choices, and GetViewModel keeps returning that instance. Next is enabled once the
 * address, username and password are filled in. Pressing it parses the address, shows a progress
 * modal and asks the collector session for an asset connection. When a connection object comes
 * back, the target, the adaptor, the collection type and, for performance runs, the duration
 * options are written to the state manager under fixed keys. A completion callback then advances
 * the controller.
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
using GartaTro.AssetType.Storwize.Config;
using Newtonsoft.Json.Linq;

namespace SeltaRio.Services.Windows.Collectors.IBMStorwize
{
    public sealed class IBMStorwizeConnectionService : ServiceBase<IBMStorwizeConnectionController, ClusterSelectionViewModel>
    {
        private readonly IBMStorwizeConnectionController _controller;
        private readonly IStateManager _stateManager;
        /// <summary>
        /// One modal controller is reused for every connection attempt and for address-format
        /// errors.
        /// </summary>
        private readonly ProgressModalController _progressModalController;

        public IBMStorwizeConnectionService(IBMStorwizeConnectionController controller, IStateManager stateManager)
            : base(controller)
        {
            GartaTro.Collector.Common.Helper.Enforce.NotNull(controller, "controller");

            GartaTro.Collector.Common.Helper.Enforce.NotNull(stateManager, "stateManager");

            _controller = controller;
            _stateManager = stateManager;
            // The view model must exist before SetDurationOptions runs, because that method writes
            // into _viewModel.
            _viewModel = SetModel();
            SetDurationOptions();
            _progressModalController = new ProgressModalController();
        }

        public override ClusterSelectionViewModel GetViewModel()
        {
            // Returns the instance built in the constructor, so all callers share one view model
            // and its state.
            return _viewModel;
        }

        public ClusterSelectionViewModel SetModel()
        {
            ClusterSelectionViewModel viewModel = new ClusterSelectionViewModel
            {
                ParagraphOne = Strings.GetString(Strings.StringIndex.CLUSTER_SELECTION_IBM_PARAGRAPH_BODY_ONE),
                ParagraphTwo = Strings.GetString(Strings.StringIndex.CLUSTER_SELECTION_IBM_PARAGRAPH_BODY_TWO),
                ParagraphThree = string.Format(Strings.GetString(Strings.StringIndex.CLUSTER_SELECTION_IBM_HELP), SingeltonBase<CollectionTypeHelper>.Instance.GetSupportSite(CollectionType.Storwize)),
                ConfigAndPerformanceLabel = Strings.GetString(Strings.StringIndex.CLUSTER_SELECTION_CONFIG_AND_PERFORMANCE),
                ConfigOnlyLabel = Strings.GetString(Strings.StringIndex.CLUSTER_SELECTION_CONFIG_ONLY),
                DurationLabel = Strings.GetString(Strings.StringIndex.DURATION),
                UsernameLabel = Strings.GetString(Strings.StringIndex.CLUSTER_SELECTION_USERNAME),
                CancelButtonText = Strings.GetString(Strings.StringIndex.ACTION_CANCEL),
                NextButtonText = Strings.GetString(Strings.StringIndex.ACTION_NEXT),
                IsPerformanceOptionAvailable = true,
                Password = new SecureStringField
                {
                    Label = Strings.GetString(Strings.StringIndex.CLUSTER_SELECTION_PASSWORD),
                    Value = new SecureString()
                },
            };

            // Cancel calls the app-wide reset; nothing entered on this screen is stored.
            viewModel.CancelButtonAction = new RelayCommand(o =>
            {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
            });

            // The first delegate decides whether Next is enabled: the address and username must be
            // non-empty and the password must have at least one character. The second delegate
            // runs the connection.
            viewModel.NextButtonAction = new RelayCommand(x =>
                !string.IsNullOrEmpty(viewModel.AddressText) && !string.IsNullOrEmpty(viewModel.UsernameText) && viewModel.Password.Value.Length > 0,
                x => this.ConnectToTarget(viewModel));

            return viewModel;
        }

        /// <summary>
        /// Replaces the option list and preselects the 72-hour entry, which is labelled 3 with the
        /// days format.
        /// </summary>
        public void SetDurationOptions()
        {
            var options = GetDurationOptions();
            _viewModel.DurationOptions = options;
            // Finds the entry whose key totals 72 hours, an entry that GetDurationOptions always
            // adds.
            _viewModel.SelectedDuration = options.FirstOrDefault(x => x.Key.TotalHours == 72).Key;
        }

        /// <summary>
        /// Builds seven choices in ascending order: 10 minutes; then 4, 8, 12 and 24 hours; then 48
        /// and 72 hours, labelled 2 and 3 with the days format.
        /// </summary>
        private static ObservableCollection<KeyValuePair<TimeSpan, string>> GetDurationOptions()
        {
            var hoursMessage = Strings.GetString(Strings.StringIndex.HOURS_FORMAT);

            List<KeyValuePair<TimeSpan, string>> options = new List<KeyValuePair<TimeSpan, string>>
            {
                new KeyValuePair<TimeSpan, string>(new TimeSpan(0, 10, 0), string.Format(Strings.GetString(Strings.StringIndex.MINUTES_FORMAT), 10))
            };

            var hoursList = new[]
            {
               4, 8, 12, 24
            };

            foreach (var hour in hoursList)
            {
                var timeSpan = new TimeSpan(hour, 0, 0);
                options.Add(new KeyValuePair<TimeSpan, string>(timeSpan, string.Format(hoursMessage, hour)));
            }

            var timeSpanOption = Strings.GetString(Strings.StringIndex.DAYS_FORMAT);

            var days48 = new TimeSpan(48, 0, 0);
            options.Add(new KeyValuePair<TimeSpan, string>(days48, string.Format(timeSpanOption, 2)));

            var days72 = new TimeSpan(72, 0, 0);
            options.Add(new KeyValuePair<TimeSpan, string>(days72, string.Format(timeSpanOption, 3)));

            return new ObservableCollection<KeyValuePair<TimeSpan, string>>(options);
        }

        /// <summary>
        /// Parses the address first, so a bad port is reported without opening the progress modal
        /// or a connection.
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
                _progressModalController.ReportError("Error", e.Message, e);
                return;
            }

            // Read once before the async work, so the stored choice reflects the moment Next was
            // pressed.
            var isPerformanceCollectionChecked = viewModel.WithPerformanceCollection;

            // Progress values from the connection call are forwarded to the modal's own reporter
            // through the handler added below.
            var progress = new Progress<double>();

            var cancellationTokenSource = new CancellationTokenSource();

            _progressModalController.ShowProgress(connectionOptions.Host, cancellationTokenSource, async proc =>
            {
                progress.ProgressChanged += (s, e) =>
                {
                    proc.Report(e);
                };

                // The config is serialised to a JObject and passed under the collection type's
                // enum name.
                var assetAdaptor = await AppRunner.CollectorSession.MakeAssetConnection(CollectionType.Storwize.ToString(), JObject.FromObject(connectionOptions), progress, cancellationTokenSource.Token);

                var collectionTypeKey = (isPerformanceCollectionChecked) ? "configAndPerformance" : "config";

                // When no adaptor is returned, nothing is written to the state manager here.
                if (assetAdaptor != null)
                {
                    // Fixed allowances that are added to the chosen duration to give the total
                    // time estimate.
                    const double setupSeconds = 20;
                    const double processSeconds = 10;

                    var targetsInfo = new TargetsInformation
                    {
                        StatusHeader = Strings.GetString(Strings.StringIndex.STATUS),
                        TargetHeader = Strings.GetString(Strings.StringIndex.NAME),
                        Targets = new System.Collections.Generic.List<TargetViewModel>
                        {
                            new TargetViewModel(connectionOptions.Host)
                        }
                    };

                    _stateManager.Add("Targets", targetsInfo);

                    _stateManager.Add("AssetAdaptor", assetAdaptor);

                    if (isPerformanceCollectionChecked)
                    {
                        // The duration is converted to whole seconds; for example, 4 hours gives
                        // 14400.
                        var collectomrOptions = new StorwizePerformanceOptions
                        {
                            DurationInSeconds = Convert.ToUInt32(viewModel.SelectedDuration.TotalSeconds)
                        };
                        // The stored total is the duration plus 30 seconds of allowance; for
                        // example, 4 hours gives 14400 + 20 + 10 = 14430.
                        _stateManager.Add("CollectionDurationSeconds", viewModel.SelectedDuration.TotalSeconds + setupSeconds + processSeconds);

                        _stateManager.Add("Options", collectomrOptions);
                    }

                    // Written for both config-only and performance runs, as "configAndPerformance"
                    // or "config".
                    _stateManager.Add("CollectionType", collectionTypeKey);
                }
            }, e => _progressModalController.ReportError("Error", e.Message, e), () => _controller.GoNext());
        }

        /// <summary>
        /// Splits "host:port" on ':'. If there are exactly two parts, an unparsable port throws
        /// FormatException. Any other shape, such as a bare host or an address with several
        /// colons like IPv6, keeps the whole text as the Host and sets no Port.
        /// </summary>
        private StorwizeConfig GetConnectionOptions(ClusterSelectionViewModel viewModel)
        {
            // A null AddressText leaves addressValues null, which falls through to the final
            // return with a null Host.
            var addressValues = viewModel?.AddressText?.Split(':');

            if (addressValues != null && addressValues.Length == 2)
            {
                // ushort limits the port to 0 through 65535, so "array:70000" throws, while
                // "array:7443" yields Host "array" and Port 7443.
                if (!ushort.TryParse(addressValues[1], out ushort port))
                {
                    throw new FormatException($"Invalid port number: {addressValues[1]}");
                }

                return new StorwizeConfig
                {
                    Host = addressValues[0],
                    Password = GetPasswordFromSecureString(viewModel.Password.Value),
                    User = viewModel.UsernameText,
                    Port = port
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
        /// Copies the SecureString's characters into a plain string through
        /// NetworkCredential.Password; a null input throws ArgumentNullException before that.
        /// </summary>
        private string GetPasswordFromSecureString(SecureString str)
        {
            if (str == null)
                throw new ArgumentNullException(nameof(str));

            var networkCredential = new NetworkCredential(string.Empty, str);

            return networkCredential.Password;
        }
    }
}
