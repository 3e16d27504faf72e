/*
 * Drives the Isilon connection step of the collector window. It builds a ClusterSelectionViewModel
 * with localized labels and Cancel/Next commands; when Next runs, it turns the entered host,
 * username and password into an IsilonConfig and opens an asset connection inside a progress
 * modal. Results reach later code only through string-keyed entries in the shared IStateManager:
 * AssetAdaptor, CollectionType, Options and, for performance runs, CollectionDurationSeconds. The
 * duration dropdown is filled by SetDurationOptions, which the constructor does not call, so its
 * choices exist only once a caller passes the view model to it.
 */
using GartaTro.AssetType.Isilon.Config;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using DotNetPLog;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.Isilon;
using SeltaRio.Models.ViewModels.Collectors;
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

namespace SeltaRio.Services.Windows.Collectors.Isilon
{
    /// <summary>
    /// The service to handle the collection of information from an Isilon Target
    /// </summary>
    public sealed class IsilonConnectionService : ServiceBase<IsilonConnectionController, ClusterSelectionViewModel>
    {
        /// <summary>
        /// Kept so the navigate callback in ConnectToTarget can move the wizard to its next step.
        /// </summary>
        private readonly IsilonConnectionController _controller;
        /// <summary>
        /// Shared string-keyed store, and the only place where ConnectToTarget leaves the
        /// connection and collection settings it produces.
        /// </summary>
        private readonly IStateManager _stateManager;
        /// <summary>
        /// One modal controller per service, used both to run the connection attempt and to report
        /// its errors.
        /// </summary>
        private readonly ProgressModalController _progressModalController;

        /// <summary>
        /// The construtor
        /// </summary>
        /// <param name="controller">The controller</param>
        /// <param name="stateManager">The state manager</param>
        /// <exception cref="ArgumentNullException">The controller and the state model are expected</exception>
        /// <exception cref="ArgumentException">THe arguments were formatted improperly</exception>
        public IsilonConnectionService(IsilonConnectionController controller, IStateManager stateManager) : base(controller)
        {
            // Both checks run before any field is assigned, so a null argument stops construction
            // with nothing half set.
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;

            // The Next command's CanExecute predicate reads the _viewModel field, so the field
            // must hold the same instance that SetViewModel returns.
            _viewModel = SetViewModel();
            _progressModalController = new ProgressModalController();
        }

        /// <summary>
        /// Gets the view model
        /// </summary>
        /// <returns>The view model</returns>
        public override ClusterSelectionViewModel GetViewModel()
        {
            return _viewModel;
        }

        /// <summary>
        /// Sets the drop down indexes and current value
        /// </summary>
        public void SetDurationOptions(ClusterSelectionViewModel viewModel)
        {
            var hourToken = Strings.GetString(Strings.StringIndex.x0__hour___7F1);
            var options = new List<KeyValuePair<TimeSpan, string>>();

            AddMinuteDurationToDropdown(options, hourToken);

            viewModel.DurationOptions = new ObservableCollection<KeyValuePair<TimeSpan, string>>(options);
            // Defaults to the 24-hour entry. The exact TotalHours comparison works because every
            // key is built from whole hours or minutes; if none matched, FirstOrDefault yields a
            // default pair whose Key is TimeSpan.Zero.
            viewModel.SelectedDuration = viewModel.DurationOptions.FirstOrDefault(x => x.Key.TotalHours == 24).Key;
        }

        /// <summary>
        /// Add minute values to dropdown
        /// </summary>
        /// <param name="options">The dropdown options to add to</param>
        /// <param name="hourToken">The hour token</param>
        private static void AddMinuteDurationToDropdown(List<KeyValuePair<TimeSpan, string>> options, string hourToken)
        {
            var minuteToken = Strings.GetString(Strings.StringIndex.x0__minute___70B);
            // The list ends up with five entries in this order: 10 minutes, then 4, 8, 12 and 24
            // hours. Each label is a localized format string filled with the number, for example
            // the hour token with 4.
            options.Add(new KeyValuePair<TimeSpan, string>(new TimeSpan(0, 10, 0), string.Format(minuteToken, 10)));

            foreach (var hourValue in new[] { 4, 8, 12, 24 })
            {
                var key = new TimeSpan(hourValue, 0, 0);
                options.Add(new KeyValuePair<TimeSpan, string>(key, string.Format(hourToken, hourValue)));
            }
        }

        /// <summary>
        /// Connect to the Isilon target with view and performance data
        /// </summary>
        /// <param name="viewModel">The view model</param>
        private void ConnectToTarget(ClusterSelectionViewModel viewModel)
        {
            // The same source goes to ShowProgress, and its Token goes to
            // MakeAssetConnectionAsync, which ties the modal to the connection call.
            var cancellationToken = new CancellationTokenSource();

            var progressTitle = string.Format(Strings.GetString(Strings.StringIndex.Checking_ONTAP_system_at___0_____4A5), viewModel.AddressText);
            var progressMessage = Strings.GetString(Strings.StringIndex.The_collector_is_checking_the_selected);

            // Read once, before the async work, and used for CollectionType and Options; the
            // duration branch further down reads the view model's property again when it runs.
            var isPerformanceCollectionChecked = viewModel.WithPerformanceCollection;
            var connectOptions = GetAdaptorConfig(viewModel);

            _progressModalController.ShowProgress(
                connectOptions.Host,
                cancellationToken: cancellationToken,
                loadContents: async (proc) =>
                {
                    // Adapts the connection call's IProgressDetails reports to the plain
                    // percentage that the modal's reporter accepts.
                    var progress = new Progress<IProgressDetails>();
                    progress.ProgressChanged += (s, e) =>
                    {
                        proc.Report(e.ProgressPercentage);
                    };

                    var connection = await AppRunner.CollectorSession.MakeAssetConnectionAsync(connectOptions, progress, cancellationToken.Token);

                    // Reached only after the awaited connection returns. If that call throws, none
                    // of the keys below are written by this attempt.
                    _stateManager.Add("AssetAdaptor", connection);
                    _stateManager.Add("CollectionType", isPerformanceCollectionChecked ? "configAndPerformance" : "config");

                    // Performance runs store the gather options serialized to a JObject.
                    // Config-only runs store a null Options entry rather than omitting the key.
                    var collectOptions = (isPerformanceCollectionChecked)
                                            ? JObject.FromObject(GetGatherOptions(viewModel))
                                            : null;

                    _stateManager.Add("Options", collectOptions);

                    if (viewModel.WithPerformanceCollection)
                    {
                        double buffer = 5.0;
                        // Adds a 5-second margin to the chosen duration; for example, 4 hours
                        // gives 14400 + 5 = 14405 seconds. Config-only runs write no such key.
                        _stateManager.Add("CollectionDurationSeconds", viewModel.SelectedDuration.TotalSeconds + buffer);
                    }
                },
                showError: (e) =>
                {
                    // Only the exception's message is shown; null goes where an exception object
                    // could be passed.
                    _progressModalController.ReportError("Error", e.Message, null);
                },
                navigate: () => _controller.GoNext(false, null)
            );
        }

        /// <summary>
        /// Gets the gather options
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        private IsilonGatherOptions GetGatherOptions(ClusterSelectionViewModel viewModel)
        {
            // Convert.ToUInt32 rounds the double seconds to a whole number, so 24 hours gives
            // 86400. It throws OverflowException for a negative value or one above the uint range.
            var gatherOptions = new IsilonGatherOptions()
            {
                DurationInSeconds = Convert.ToUInt32(viewModel.SelectedDuration.TotalSeconds),
            };

            return gatherOptions;
        }

        /// <summary>
        /// Gets the Isilon config options
        /// </summary>
        /// <returns></returns>
        private IsilonConfig GetAdaptorConfig(ClusterSelectionViewModel viewModel)
        {
            // Certificate validation stays on, because IgnoreServerCertificateErrors is false; the
            // other fields are copied from the view model as entered.
            var connectOptions = new IsilonConfig
            {
                Host = viewModel.AddressText,
                Username = viewModel.UsernameText,
                Password = viewModel.Password.Value,
                IgnoreServerCertificateErrors = false,
            };

            return connectOptions;
        }

        /// <summary>
        /// Get the string from the SecureString
        /// </summary>
        /// <param name="str">A SecureString</param>
        /// <returns>A string</returns>
        /// <exception cref="ArgumentNullException">SecureString is null</exception>
        /// <exception cref="ArgumentException">The args were wrong or missing</exception>
        private string GetPasswordFromSecureString(SecureString str)
        {
            Enforce.NotNull(str, nameof(str));

            // NetworkCredential's Password property returns the SecureString's contents as a plain
            // string; the empty user name is only a placeholder for the constructor.
            return new NetworkCredential(string.Empty, str).Password;
        }

        /// <summary>
        /// Create the View model
        /// </summary>
        /// <returns></returns>
        private ClusterSelectionViewModel SetViewModel()
        {
            // The password starts as an empty SecureString, so the Next command stays disabled
            // until something is typed into it.
            var viewModel = new ClusterSelectionViewModel()
            {
                AddressLabel = Strings.GetString(Strings.StringIndex.Hostname),
                UsernameLabel = Strings.GetString(Strings.StringIndex.Username),

                ParagraphOne = Strings.GetString(Strings.StringIndex.Work_Participants__IntroParagraph2__C395),
                ParagraphTwo = Strings.GetString(Strings.StringIndex.If_you_don_t_have_the_Dell_EMC0_PowerProtect),
                ParagraphThree = string.Format(Strings.GetString(Strings.StringIndex.Could_not_find_the__0__data_source_you_are_lo___6FE), "https://support.collector.example/hc/en-us/sections/360012123253"),

                CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel),
                NextButtonText = Strings.GetString(Strings.StringIndex.Next),

                ConfigAndPerformanceLabel = Strings.GetString(Strings.StringIndex.Configuration_and_performance),
                DurationLabel = Strings.GetString(Strings.StringIndex.Duration),

                NetAppLimitedPreviewMessage = Strings.GetString(Strings.StringIndex.NetApp_is_available_as_a__limited_prev___1C8),

                IsPerformanceOptionAvailable = true,
                Password = new Models.Classes.SecureStringField()
                {
                    Label = Strings.GetString(Strings.StringIndex.Password),
                    Value = new SecureString(),
                },
            };

            // Cancel resets the whole collector process with no output options, rather than just
            // closing this step.
            viewModel.CancelButtonAction = new Models.Commands.RelayCommand((o) =>
            {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
            });

            // Next is enabled only when address and username are non-empty and the password has at
            // least one character; a whitespace-only address still passes IsNullOrEmpty. The
            // predicate reads _viewModel, while execution passes the local instance; both are the
            // same object once the constructor has run.
            viewModel.NextButtonAction = new Models.Commands.RelayCommand((x) => !String.IsNullOrEmpty(_viewModel.AddressText) && !String.IsNullOrEmpty(_viewModel.UsernameText) && _viewModel.Password.Value.Length > 0, (o) => ConnectToTarget(viewModel));

            return viewModel;
        }
    }
}
