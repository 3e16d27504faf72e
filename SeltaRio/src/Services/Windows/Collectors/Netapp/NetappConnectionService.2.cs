/*
 * Drives the NetApp connection step of the collector window. The constructor builds a
 * ClusterSelectionViewModel with localized text and commands, then fills its duration dropdown.
 * The Next command turns the entered host, user and password into a NetAppConfig, serializes it to
 * a JObject, and hands it to the collector session's connection call inside a progress modal. A
 * non-null connection leaves its results in the shared IStateManager under string keys: Targets,
 * AssetAdaptor, CollectionType and, for performance runs, Options and CollectionDurationSeconds. A
 * local flag computed from the connection's information is shared with the navigate callback and
 * decides the first argument passed to GoNext.
 */
using GartaTro.AssetType.NetApp.Config;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Interfaces;
using DotNetPLog;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.Netapp;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Collectors.Shared;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Enums;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;

namespace SeltaRio.Services.Windows.Collectors.Netapp
{
    public sealed class NetappConnectionService : ServiceBase<NetappConnectionController, ClusterSelectionViewModel>
    {
        /// <summary>
        /// Kept so the navigate callback can advance the wizard, and also passed to GoNext as its
        /// second argument.
        /// </summary>
        private readonly NetappConnectionController _controller;
        /// <summary>
        /// String-keyed store where ConnectToTarget leaves the connection, targets and collection
        /// settings.
        /// </summary>
        private readonly IStateManager _stateManager;
        /// <summary>
        /// Single modal controller, used both to run the connection attempt and to report its
        /// failure.
        /// </summary>
        private readonly ProgressModalController _progressModalController;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="stateManager"></param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public NetappConnectionService(NetappConnectionController controller, IStateManager stateManager) : base(controller)
        {
            // Both null checks run before any field is assigned.
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;

            // Must precede SetDurationOptions, which writes straight into _viewModel; in the
            // reverse order that field would still be null.
            _viewModel = SetModel();

            SetDurationOptions();

            _progressModalController = new ProgressModalController();
        }

        /// <summary>
        /// Gets the view model
        /// </summary>
        /// <returns></returns>
        public override ClusterSelectionViewModel GetViewModel()
        {
            return _viewModel;
        }

        /// <summary>
        /// Creates the model
        /// </summary>
        /// <returns></returns>
        private ClusterSelectionViewModel SetModel()
        {
            var viewModel = new ClusterSelectionViewModel()
            {
                ParagraphOne = Strings.GetString(Strings.StringIndex.Work_Participants__Step_1_of_3____________C40),
                ParagraphTwo = Strings.GetString(Strings.StringIndex.Work_Participants__Step_1_of_3____________C41),
                ParagraphThree = String.Format(Strings.GetString(Strings.StringIndex.Could_not_find_the__0__data_source_you_are_lo___6FE), SingeltonBase<CollectionTypeHelper>.Instance.GetSupportSite(CollectionType.NetApp)),
                AddressLabel = Strings.GetString(Strings.StringIndex.Hostname),
                ConfigAndPerformanceLabel = Strings.GetString(Strings.StringIndex.Configuration__performance),
                ConfigOnlyLabel = Strings.GetString(Strings.StringIndex.Configuration_only),
                DurationLabel = Strings.GetString(Strings.StringIndex.Collector_Duration),
                UsernameLabel = Strings.GetString(Strings.StringIndex.Username),
                CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel),
                NextButtonText = Strings.GetString(Strings.StringIndex.Next),

                IsPerformanceOptionAvailable = true,
                Password = new Models.Classes.SecureStringField()
                {
                    Label = Strings.GetString(Strings.StringIndex.Password),
                    Value = new SecureString(),
                },
            };

            viewModel.CancelButtonAction = new Models.Commands.RelayCommand((o) =>
            {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
            });

            // The enabling predicate reads the local instance, which is the same object the
            // constructor stores in _viewModel.
            viewModel.NextButtonAction = new Models.Commands.RelayCommand((x) => !string.IsNullOrEmpty(viewModel.AddressText) && !String.IsNullOrEmpty(viewModel.UsernameText) && viewModel.Password.Value.Length > 0, (x) => ConnectToTarget(viewModel));

            return viewModel;
        }

        /// <summary>
        /// Sets the drop down indexes and current value
        /// </summary>
        public void SetDurationOptions()
        {
            var options = GetDurationOptions();

            _viewModel.DurationOptions = options;
            // Defaults to the 72-hour entry, which is labelled as 3 days. The exact TotalHours
            // match works because every key is a whole number of hours or minutes.
            _viewModel.SelectedDuration = options.FirstOrDefault(x => x.Key.TotalHours == 72).Key;
        }

        /// <summary>
        /// Returns a list of duration times options
        /// </summary>
        /// <returns></returns>
        private static ObservableCollection<KeyValuePair<TimeSpan, string>> GetDurationOptions()
        {
            var hourToken = Strings.GetString(Strings.StringIndex.x0__hour___7F1);
            var options = new List<KeyValuePair<TimeSpan, string>>();

            var minuteToken = Strings.GetString(Strings.StringIndex.x0__minute___70B);
            // The list ends up with seven entries in this order: 10 minutes; 4, 8, 12 and 24
            // hours; then 2 and 3 days.
            options.Add(new KeyValuePair<TimeSpan, string>(new TimeSpan(0, 10, 0), string.Format(minuteToken, 10)));

            foreach (var hourValue in new[] { 4, 8, 12, 24 })
            {
                var key = new TimeSpan(hourValue, 0, 0);
                options.Add(new KeyValuePair<TimeSpan, string>(key, string.Format(hourToken, hourValue)));
            }

            // For the day entries, the key is in hours but the label shows days: 48 hours is
            // formatted with 2 and 72 hours with 3.
            var daySingle = Strings.GetString(Strings.StringIndex.x0__day___7E7);
            var dayValue = 48;
            var timeSpan = new TimeSpan(dayValue, 0, 0);
            options.Add(new KeyValuePair<TimeSpan, string>(timeSpan, string.Format(daySingle, 2)));

            dayValue = 72;
            var daySpan = new TimeSpan(dayValue, 0, 0);
            options.Add(new KeyValuePair<TimeSpan, string>(daySpan, string.Format(daySingle, 3)));

            return new ObservableCollection<KeyValuePair<TimeSpan, string>>(options);
        }

        /// <summary>
        /// Attempt to connect to target
        /// </summary>
        /// <param name="viewModel"></param>
        private void ConnectToTarget(ClusterSelectionViewModel viewModel)
        {
            // The password is turned into a plain string here, before the modal opens; a null
            // SecureString makes GetPasswordFromSecureString throw ArgumentNullException.
            var connectionOptions = GetConnectionOptions(viewModel);
            var isPerformanceCollectionChecked = viewModel.WithPerformanceCollection;

            // Created outside loadContents, with its handler attached inside it. Progress<T>
            // raises ProgressChanged through the synchronization context captured when it is
            // constructed.
            var progress = new Progress<double>();
            var cancellationToken = new CancellationTokenSource();

            var progressTitle = string.Format(Strings.GetString(Strings.StringIndex.Checking_ONTAP_system_at___0_____4A5), viewModel.AddressText);
            var progressMessage = Strings.GetString(Strings.StringIndex.The_collector_is_checking_the_selected);

            // Captured by both the loadContents and navigate lambdas, so navigate sees whatever
            // value loadContents assigned.
            var showWarning = false;

            _progressModalController.ShowProgress(
                connectionOptions.Host,
                cancellationToken: cancellationToken,
                loadContents: async proc =>
                {
                    progress.ProgressChanged += (s, e) =>
                    {
                        proc.Report(e);
                    };

                    // The collection type is passed as the enum member's name string, and the
                    // config travels as a JObject built from the NetAppConfig's public properties.
                    var connection = await AppRunner.CollectorSession.MakeAssetConnection(CollectionType.NetApp.ToString(), JObject.FromObject(connectionOptions), progress, cancellationToken.Token);
                    // A null connection writes no state keys and leaves showWarning false, but the
                    // navigate callback is still passed to ShowProgress.
                    if (connection != null)
                    {
                        var information = connection.Information.ToObject<NetAppInformation>();
                        // A 7-Mode system always sets the warning; HTTP use for performance sets
                        // it only when performance collection was chosen. For example, a
                        // config-only run against a system using HTTP gives false.
                        showWarning = information.Is7Mode || (isPerformanceCollectionChecked && information.IsUsingHttpForPerformance);

#pragma warning disable RCS1033 // Remove redundant boolean literal.
                        // The unchecked box maps to "config" and the checked box to
                        // "configAndPerformance", the same strings the Isilon service stores.
                        var collectionOptions = (!isPerformanceCollectionChecked) ? "config" : "configAndPerformance";
#pragma warning restore RCS1033 // Remove redundant boolean literal.
                        // Holds a single row, for the host just connected, under localized Status
                        // and Host/IP/ID headers.
                        var viewTargetsInfo = new TargetsInformation
                                                {
                                                    StatusHeader = Strings.GetString(Strings.StringIndex.Status),
                                                    TargetHeader = Strings.GetString(Strings.StringIndex.Host_IP_ID),
                                                    Targets = new List<TargetViewModel>
                                                    {
                                                        new TargetViewModel(connectionOptions.Host)
                                                    }
                                                };

                        _stateManager.Add("Targets", viewTargetsInfo);
                        _stateManager.Add("AssetAdaptor", connection);

                        // Together these add 30 seconds to the chosen duration; for example, 72
                        // hours gives 259200 + 20 + 10 = 259230 seconds.
                        var performanceCollectionTime = 20.0;
                        var buffer = 10.0;

                        if (isPerformanceCollectionChecked)
                        {
                            // Stored as the NetAppGatherOptions object itself, not converted to a
                            // JObject, and only for performance runs.
                            var options = new NetAppGatherOptions()
                            {
                                DurationInSeconds = Convert.ToUInt32(viewModel.SelectedDuration.TotalSeconds),
                            };

                            _stateManager.Add("CollectionDurationSeconds", viewModel.SelectedDuration.TotalSeconds + performanceCollectionTime + buffer);
                            _stateManager.Add("Options", options);
                        }

                        // Written for both modes, after the performance-only keys.
                        _stateManager.Add("CollectionType", collectionOptions);
                    }
                },
                showError: (e) =>
                {
                    // Passes the exception object along with its message.
                    _progressModalController.ReportError("Error", e.Message, e);
                },
                navigate: () => _controller.GoNext(!showWarning, _controller)
            );
        }

        /// <summary>
        /// Get's the connection options to login onto netapp
        /// </summary>
        /// <returns></returns>
        private NetAppConfig GetConnectionOptions(ClusterSelectionViewModel viewModel)
        {
            // Certificate validation stays on, because IgnoreServerCertificateErrors is false.
            var connectOptions = new NetAppConfig
            {
                Host = viewModel.AddressText,
                Password = GetPasswordFromSecureString(viewModel.Password.Value),
                User = viewModel.UsernameText,
                IgnoreServerCertificateErrors = false
            };

            return connectOptions;
        }

        /// <summary>
        /// Get the string from the SecureString
        /// </summary>
        /// <param name="str">A SecureString</param>
        /// <returns>A string</returns>
        /// <exception cref="ArgumentNullException">SecureString is null</exception>
        private string GetPasswordFromSecureString(SecureString str)
        {
            // Explicit check, so a null SecureString fails with the parameter name rather than
            // inside NetworkCredential.
            if (str == null)
            {
                throw new ArgumentNullException(nameof(str));
            }

            // NetworkCredential's Password property returns the SecureString's contents as a plain
            // string; the empty user name is only a placeholder.
            return new NetworkCredential(string.Empty, str).Password;
        }
    }
}
